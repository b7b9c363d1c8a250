/*
 * Plans one turn for one side of a tile board and returns it as a list of unit actions plus a list
 * of spawns. InitUnits copies every living unit into pooled UnitInfo records and marks each
 * occupied cell in _unitPositions. CalculateMoves then runs a loop: it flood-fills moves, attacks
 * and skills for both sides and rebuilds the influence and danger maps. Each Find* step in a fixed
 * priority order can commit one action to the records, and once one does, the loop re-floods so
 * the next pass sees the changed positions, health and remaining actions. Candidates are ranked by
 * weighted sums of terms that NormalizeScore scales to 0..1, with the weights taken from each
 * unit. The scratch lists, _unitPositions, _influence and _dangerZone are shared by all these
 * methods, so a flood-fill or path call overwrites what an earlier one left there.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

/// <summary>
/// Keeps its planning state between calls, so one instance plans for the side held in _player, one
/// CalculateMoves call at a time.
/// </summary>
public class AI
{
    /// <summary>
    /// Output buffers handed to BoardLogic.FloodFill and FindMultiTurnPath; each call overwrites
    /// them, so their contents are only meaningful until the next such call.
    /// </summary>
    List<MoveTile> _scratchMove = new List<MoveTile>(32);
    /// <summary>
    /// Collects candidate teleport landing tiles inside TeleportScore before they are used as start
    /// tiles for a multi-turn path search.
    /// </summary>
    List<MoveTile> _scratchTeleport = new List<MoveTile>(32);
    List<AttackTile> _scratchAttack = new List<AttackTile>(32);
    List<AttackTile> _scratchSkill = new List<AttackTile>(32);

    /// <summary>
    /// Supplies the per-cell target lists cached in UnitInfo.possibleTargets; the constructor
    /// clears each list as it is returned.
    /// </summary>
    GeneralPool<List<int>> _possibleTargetsPool;
    /// <summary>
    /// UnitInfo records are reused across CalculateMoves calls; returning one also returns its
    /// cached possibleTargets lists to their pool.
    /// </summary>
    GeneralPool<UnitInfo> _unitInfoPool;

    /// <summary>
    /// Simulated copy of one unit for the turn being planned; Move, ConsumeAttack and Damage change
    /// only these fields, which lets the planner see the effect of its own earlier decisions.
    /// </summary>
    class UnitInfo
    {
        public Unit unit;
        public int x;
        public int y;
        public int movesLeft;
        public int attacksLeft;
        public int attackRange;
        public int skillRange;
        /// <summary>
        /// Passed unchanged to every BoardLogic flood fill and path search made for this unit.
        /// </summary>
        public uint flags;
        public int health;
        public int armor;
        /// <summary>
        /// Filled from ModifyDamage with a base of 0, so it holds the unit's flat damage bonus,
        /// which CalculateDamageTaken adds after tile effects.
        /// </summary>
        public int damageBuff;
        public int player; // can be 0 (wild units)
        /// <summary>
        /// Recomputed by UpdateDone whenever moves or attacks change; finders skip units marked
        /// done.
        /// </summary>
        public bool done;
        public bool morphed;
        public bool invisible;

        /// <summary>
        /// Filled by AI.FloodFill from BoardLogic for the current pass and cleared when the unit is
        /// done.
        /// </summary>
        public List<MoveTile> moves;
        public List<AttackTile> attacks;
        public List<AttackTile> skills;
        /// <summary>
        /// Only the attack tiles whose cell holds a unit of another player; Target.index is that
        /// occupant's index in its own list.
        /// </summary>
        public List<Target> targets;

        // map: potential attacker unit's move cell index -> this unit's possible targets
        // we assume that the attacking unit only can stop on attacks.pos cells
        public List<int>[] possibleTargets;

        public UnitInfo()
        {
            moves = new List<MoveTile>(16);
            attacks = new List<AttackTile>(16);
            skills = new List<AttackTile>(16);
            targets = new List<Target>(16);
            // One slot per board cell, filled lazily by CalculateMoveScore, so the board must
            // already be loaded when a record is created.
            possibleTargets = new List<int>[BoardLogic.Instance.GetBoardSize()];
        }

        /// <summary>
        /// Must be called on each record borrowed from the pool before use, because it resets all
        /// per-turn fields and empties the cached lists.
        /// </summary>
        public void SetUnit(Unit unit_)
        {
            unit = unit_;
            x = unit_.GetX();
            y = unit_.GetY();
            movesLeft = unit_.GetMovesLeft();
            attacksLeft = unit_.GetAttacksLeft();
            attackRange = unit_.GetAttackRange();
            skillRange = unit_.GetSkillRange();
            flags = unit_.GetFloodFillFlags();
            health = unit.GetHealth();
            player = unit.GetPlayer();
            // Placed after movesLeft, attacksLeft and attackRange are assigned, since UpdateDone
            // reads all three.
            UpdateDone();
            morphed = unit.IsMorphed();
            invisible = unit.IsInvisible();
            armor = unit.GetArmor();
            damageBuff = unit.ModifyDamage(0, null);
            moves.Clear();
            attacks.Clear();
            skills.Clear();
            targets.Clear();
            // Drops every cached per-cell target list so CalculateMoveScore rebuilds them for this
            // unit.
            Array.Clear(possibleTargets, 0, possibleTargets.Length);
        }

        void UpdateDone()
        {
            // Example: movesLeft 0 with attacksLeft 1 but attackRange 0 gives done, because the
            // unit can neither move nor reach anything.
            done = movesLeft <= 0 && (attacksLeft <= 0 || attackRange <= 0);
        }

        /// <summary>
        /// Any move uses up all remaining moves, so each unit moves at most once per plan and the
        /// move finders skip it afterwards.
        /// </summary>
        public void Move(int newX, int newY)
        {
            x = newX;
            y = newY;
            movesLeft = 0;
            UpdateDone();
        }

        public void ConsumeAttack()
        {
            attacksLeft--;
            UpdateDone();
        }

        /// <summary>
        /// Returns true when the hit kills. Example: health 3 and damage 5 clamp damage to 3, leave
        /// health 0 and return true.
        /// </summary>
        public bool Damage(int damage)
        {
            if (damage > health)
            {
                // can not deal more damage to a unit than it has health
                damage = health;
            }
            health -= damage;
            return health <= 0;
        }

        /// <summary>
        /// Wild units (player 0), invisible units and units already brought to 0 health in the
        /// simulation are excluded from every attack and approach finder.
        /// </summary>
        public bool CanEngage()
        {
            return health > 0 && player != 0 && !invisible;
        }

        /// <summary>
        /// Names one attackable unit along with either an AttackTile whose stand positions are
        /// still to be chosen or a fixed stand position; pos.x of -1 means not chosen yet.
        /// </summary>
        public struct Target
        {
            public Target(int index_, AttackTile tile_)
            {
                index = index_;
                tile = tile_;
                pos = new MoveTile(-1, -1, 0);
            }

            public Target(int index_, int x, int y)
            {
                index = index_;
                tile = null;
                pos = new MoveTile(x, y, 0);
            }

            /// <summary>
            /// Because Target is a struct, the chosen pos is kept only in the copy this is called
            /// on; copies taken from a targets list earlier choose again. The method needs tile to
            /// be non-null whenever pos is unset.
            /// </summary>
            public MoveTile FindBestPos(Dictionary<string, float> weights)
            {
                if (pos.x != -1)
                {
                    return pos;
                }

                float attackPosMoveScore = GetWeight(weights, "attackPos_cost", 1.0f);
                float attackPosOwnAttackScore = GetWeight(weights, "attackPos_attack", 0.1f);
                float attackPosOwnDefenseScore = GetWeight(weights, "attackPos_defense", 0.1f);
                float attackPosOwnBlockedScore = GetWeight(weights, "attackPos_blocked", 1.0f);
                float attackPosOwnHealScore = GetWeight(weights, "attackPos_heal", 0.1f);
                float attackPosOwnSpawnScore = GetWeight(weights, "attackPos_spawn", 0.1f);
                float attackPosOwnLavaScore = GetWeight(weights, "attackPos_lava", -1.0f);

                float best = 0.0f;
                int bestIndex = -1;
                for (int i=0; i < tile.pos.Count; i++)
                {
                    var effect = BoardLogic.Instance.GetTileEffects(tile.pos[i].x, tile.pos[i].y);
                    // Inverted range: cost 0 gives 1, cost 15 gives 0.5 and cost 30 or more gives
                    // 0, so cheaper stand positions score higher.
                    float moveScore = NormalizeScore(tile.pos[i].cost, 30, 0);
                    bool hasAttack = effect != null && effect["attack"] != null;
                    float attackPosOwnAttack = NormalizeScore(hasAttack);
                    bool hasDefense = effect != null && effect["defense"] != null;
                    float attackPosOwnDefense = NormalizeScore(hasDefense);
                    // A ground cost above 100 counts as blocked for this term.
                    bool attackPosIsBlocked = BoardLogic.Instance.GetGroundCost(tile.pos[i].x, tile.pos[i].y) > 100;
                    float attackPosOwnBlocked = NormalizeScore(attackPosIsBlocked);
                    float attackPosOwnHeal = NormalizeScore(effect != null && effect["heal"] != null);
                    float attackPosOwnSpawn = NormalizeScore(effect != null && effect["spawn"] != null);
                    float attackPosOwnLava = NormalizeScore(effect != null && effect["lava"] != null);

                    // Example with default weights: a cost-10 tile with a defense effect and
                    // nothing else scores 1.0 * 0.667 + 0.1 * 1 = 0.767.
                    float posScore =
                        attackPosMoveScore * moveScore +
                        attackPosOwnAttackScore * attackPosOwnAttack +
                        attackPosOwnDefenseScore * attackPosOwnDefense +
                        attackPosOwnBlockedScore * attackPosOwnBlocked +
                        attackPosOwnHealScore * attackPosOwnHeal +
                        attackPosOwnSpawnScore * attackPosOwnSpawn +
                        attackPosOwnLavaScore * attackPosOwnLava;

                    // Strict comparison from 0, so the earliest tile wins ties and a list where
                    // every score is 0 or less falls through to FindClosest.
                    if (posScore > best)
                    {
                        best = posScore;
                        bestIndex = i;
                    }
                }
                if (bestIndex >= 0)
                {
                    pos = tile.pos[bestIndex];
                }
                else
                {
                    // fallback
                    pos = tile.FindClosest();
                }
                return pos;
            }

            /// <summary>
            /// For targets of enemy records the occupant is usually one of our units, so the index
            /// then points into _unitInfo; it always refers to the list of whichever unit holds the
            /// cell.
            /// </summary>
            public int index; // index in enemyInfo

            public AttackTile tile;

            MoveTile pos;

            /// <summary>
            /// Index -1 is how the finders detect that no target was chosen.
            /// </summary>
            public static Target Empty = new Target(-1, null);
        }
    }

    // stores 'attacker planned move cell' -> target info
    // when BFS is performed we need to know whether it is an attack or just a move
    struct PosInfo
    {
        /// <summary>
        /// Index into _unitInfo or _enemyInfo depending on which list the occupant was added to.
        /// </summary>
        public int index;
        /// <summary>
        /// A negative player marks a free cell; PlayerOnXY returning 0 or more means something
        /// stands there, including a wild unit.
        /// </summary>
        public int player;

        public PosInfo(int index_, int player_)
        {
            index = index_;
            player = player_;
        }

        /// <summary>
        /// The value for an empty cell, written by InitUnits, MoveUnit, ApplyDamage on a kill, and
        /// the knockback move.
        /// </summary>
        public static PosInfo empty = new PosInfo(-1, -1);
    }

    /// <summary>
    /// Every per-cell array takes its length from the board size at construction time, matching the
    /// length each UnitInfo uses for possibleTargets.
    /// </summary>
    public AI()
    {
        _possibleTargetsPool = new GeneralPool<List<int>>(t => { t.Clear(); }, 32);
        _unitInfoPool = new GeneralPool<UnitInfo>(t => { ReturnPossibleTargets(t); }, 32);

        int size = BoardLogic.Instance.GetBoardSize();
        _unitPositions = new PosInfo[size];
        _influence = new float[size];
        _dangerZone = new bool[size];
        
        Reset();
    }

    /// <summary>
    /// Turns the one-time affinity pass back on and forgets the cached high-value cells;
    /// CacheHighValuePositions has to run again for FindBestHighValuePos to be used.
    /// </summary>
    public void Reset()
    {
        _affinityTurn = true;

        _highValuePositions.Clear();
    }

    /// <summary>
    /// Scans every cell and keeps those whose tile effects contain a spawn entry; an empty result
    /// disables the high-value step in CalculateMoves.
    /// </summary>
    public void CacheHighValuePositions()
    {
        _highValuePositions.Clear();
        for (int x = 0; x < BoardLogic.Instance.Width; x++)
        {
            for (int y = 0; y < BoardLogic.Instance.Height; y++)
            {
                JObject tileEffects = BoardLogic.Instance.GetTileEffects(x, y);
                if (tileEffects != null && tileEffects["spawn"] != null)
                {
                    _highValuePositions.Add(new Tile(x, y));
                }
            }
        }
    }

    /// <summary>
    /// Each finder commits at most one action and returns true, which restarts the loop so
    /// FloodFill recomputes reach, targets and influence from the changed state. The order sets
    /// priority: affinity, guaranteed kills, high-value cells, skills, attacks, moving skills,
    /// approaching enemies, and plain moves last.
    /// </summary>
    public void CalculateMoves(List<AIMove> moves, List<AISpawn> spawns)
    {
        moves.Clear();

        InitUnits();
        bool done = false;
        while (!done)
        {
            // Must run before each finder pass, because every finder reads the moves, attacks,
            // targets and influence produced here.
            FloodFill();

            if (FindBestAffinityMove(moves))
            {
                continue;
            }
            if (FindBestKill(moves))
            {
                continue;
            }
            if (_highValuePositions.Count > 0)
            {
                if (FindBestHighValuePos(moves))
                {
                    continue;
                }
            }
            if (FindBestSkill(moves))
            {
                continue;
            }
            if (FindBestAttack(moves))
            {
                continue;
            }
            if (FindBestMoveSkill(moves))
            {
                continue;
            }
            if (FindBestMoveAttack(moves))
            {
                continue;
            }
            if (FindBestMove(moves))
            {
                continue;
            }
            done = true;
        }

        // The spawn budget is re-read from the board each call; SpawnUnits keeps adding spawns
        // until it reports that nothing more fits.
        _spawnPoints = BoardLogic.Instance.GetSpawnPoints(_player);
        while (SpawnUnits(spawns))
        {
        }

        // Affinity moves are therefore tried only on the first plan after construction or Reset.
        _affinityTurn = false;
    }

    void RecycleUnitInfo(List<UnitInfo> units)
    {
        for (int i=0; i < units.Count; i++)
        {
            _unitInfoPool.Return(units[i]);
        }
        units.Clear();
    }

    /// <summary>
    /// Runs as the UnitInfo pool's return action, handing each cached per-cell list back and
    /// nulling its slot.
    /// </summary>
    void ReturnPossibleTargets(UnitInfo unitInfo)
    {
        for (int i = 0; i < unitInfo.possibleTargets.Length; i++)
        {
            if (unitInfo.possibleTargets[i] != null)
            {
                _possibleTargetsPool.Return(unitInfo.possibleTargets[i]);
                unitInfo.possibleTargets[i] = null;
            }
        }
    }

    /// <summary>
    /// Rebuilds the whole simulation from the board: clears occupancy, recycles the previous
    /// records, then registers each living unit of both groups. Each cell stores the unit's index
    /// in its own list plus its real player, which is how later code tells which list an index
    /// belongs to.
    /// </summary>
    void InitUnits()
    {
        for (int i = 0; i < _unitPositions.Length; i++)
        {
            _unitPositions[i] = PosInfo.empty;
        }

        RecycleUnitInfo(_unitInfo);
        BoardLogic.Instance.VisitUnits(_player, unit =>
        {
            // Units at 0 health or below get no record and leave their cell free.
            if (unit.GetHealth() > 0) // dying
            {
                UnitInfo info = _unitInfoPool.Borrow();
                info.SetUnit(unit);
                int index = _unitInfo.Count;
                _unitInfo.Add(info);
                int offset = BoardLogic.Instance.GetOffset(unit.GetX(), unit.GetY());
                _unitPositions[offset] = new PosInfo(index, unit.GetPlayer());
            }
        });

        RecycleUnitInfo(_enemyInfo);
        BoardLogic.Instance.VisitEnemies(_player, unit =>
        {
            if (unit.GetHealth() > 0) // dying
            {
                UnitInfo info = _unitInfoPool.Borrow();
                info.SetUnit(unit);
                int index = _enemyInfo.Count;
                _enemyInfo.Add(info);
                int offset = BoardLogic.Instance.GetOffset(unit.GetX(), unit.GetY());
                _unitPositions[offset] = new PosInfo(index, unit.GetPlayer());
            }
        });
    }

    int PlayerOnXY(int offset)
    {
        return _unitPositions[offset].player;
    }

    /// <summary>
    /// Both sides are filled before CalculateInfluence, which reads the enemy moves and attacks
    /// produced here.
    /// </summary>
    void FloodFill()
    {
        FloodFill(_unitInfo);
        FloodFill(_enemyInfo);
        CalculateInfluence();
    }

    /// <summary>
    /// A done unit keeps no moves, attacks or targets, so it offers nothing to attack and an enemy
    /// that is done adds nothing to the influence or danger maps.
    /// </summary>
    void FloodFill(List<UnitInfo> units)
    {
        BoardLogic logic = BoardLogic.Instance;
        for (int i=0; i < units.Count; i++)
        {
            if (units[i].done)
            {
                units[i].moves.Clear();
                units[i].attacks.Clear();
                units[i].targets.Clear();
                continue;
            }

            // PlayerOnXY lets the flood fill see simulated occupancy, including moves and kills
            // made earlier in this plan.
            logic.FloodFill(units[i].moves, units[i].attacks, units[i].skills, units[i].x, units[i].y, units[i].movesLeft, units[i].attackRange, units[i].skillRange, units[i].player, units[i].flags, PlayerOnXY);
            units[i].targets.Clear();
            for (int j = 0; j < units[i].attacks.Count; j++)
            {
                int offset = logic.GetOffset(units[i].attacks[j].x, units[i].attacks[j].y);
                int targetPlayer = _unitPositions[offset].player;
                // Skips empty cells (negative player) and same-player units; wild units (player 0)
                // stay as targets here.
                if (targetPlayer >= 0 && targetPlayer != units[i].player)
                {
                    units[i].targets.Add(new UnitInfo.Target(_unitPositions[offset].index, units[i].attacks[j]));
                }
            }
        }
    }

    /// <summary>
    /// Builds a map where only negative values are added, with more negative meaning more enemy
    /// reach, and marks each cell an enemy can enter or attack this turn as dangerous. Each term is
    /// scaled by 1 / (cost / 10 + 1): cost 0 gives 1, cost 10 gives 0.5 and cost 30 gives 0.25, so
    /// cells nearer an enemy weigh more.
    /// </summary>
    void CalculateInfluence()
    {
        BoardLogic logic = BoardLogic.Instance;
        Array.Clear(_influence, 0, _influence.Length);
        Array.Clear(_dangerZone, 0, _dangerZone.Length);

        for (int i=0; i < _enemyInfo.Count; i++)
        {
            for (int j=0; j < _enemyInfo[i].moves.Count; j++)
            {
                int offset = logic.GetOffset(_enemyInfo[i].moves[j].x, _enemyInfo[i].moves[j].y);
                _influence[offset] -= 1.0f / ((_enemyInfo[i].moves[j].cost / 10.0f) + 1.0f);
                _dangerZone[offset] = true;
            }

            for (int j=0; j < _enemyInfo[i].attacks.Count; j++)
            {
                int offset = logic.GetOffset(_enemyInfo[i].attacks[j].x, _enemyInfo[i].attacks[j].y);
                // Attack cells use the cost of their closest stand position, at half weight.
                MoveTile tile = _enemyInfo[i].attacks[j].FindClosest();
                _influence[offset] -= 0.5f / ((tile.cost / 10.0f) + 1.0f);
                _dangerZone[offset] = true;
            }

            // influence of units uncounsciouly killing our units
            logic.FloodFill(_scratchMove, _scratchAttack, _scratchSkill, _enemyInfo[i].x, _enemyInfo[i].y, 50, 0, 0, _enemyInfo[i].player, _enemyInfo[i].flags, PlayerOnXY);
            for (int j = 0; j < _scratchMove.Count; j++)
            {
                int offset = logic.GetOffset(_scratchMove[j].x, _scratchMove[j].y);
                _influence[offset] -= 0.5f / ((_scratchMove[j].cost / 10.0f) + 1.0f);
            }

            // influence of units killing our units in the future
            logic.FloodFill(_scratchMove, _scratchAttack, _scratchSkill, _enemyInfo[i].x, _enemyInfo[i].y, 50, 0, 0, _enemyInfo[i].player, _enemyInfo[i].flags,
                offset =>
                {
                    return 0;
                });
            // Example for one enemy: a cell at cost 10 in its normal moves and in both long
            // reaches loses 0.5 + 0.25 + 0.25 = 1.0; contributions from several enemies add up and
            // can drop below -2.
            for (int j = 0; j < _scratchMove.Count; j++)
            {
                int offset = logic.GetOffset(_scratchMove[j].x, _scratchMove[j].y);
                _influence[offset] -= 0.5f / ((_scratchMove[j].cost / 10.0f) + 1.0f);
            }
        }
    }

    bool CanUseSkill()
    {
        return true;
    }

    /// <summary>
    /// Not scored: the first unit in list order that has moves, an affinity string, a free affinity
    /// cell and that cell among its current moves gets moved there.
    /// </summary>
    bool FindBestAffinityMove(List<AIMove> moves)
    {
        if (!_affinityTurn)
        {
            return false;
        }

        for (int i=0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].movesLeft <= 0)
            {
                continue;
            }
            string affinity = _unitInfo[i].unit.GetPosAffinity();
            if (string.IsNullOrEmpty(affinity))
            {
                continue;
            }

            // Coordinates come from Utils.BCD2Num at character offsets 0 and 2 of the affinity
            // string.
            int x = Utils.BCD2Num(affinity, 0);
            int y = Utils.BCD2Num(affinity, 2);
            if (PlayerOnXY(BoardLogic.Instance.GetOffset(x, y)) >= 0)
            {
                continue; // something is standing there, need to solve a conflict
            }

            int moveIndex = _unitInfo[i].moves.FindIndex(p => p.x == x && p.y == y);
            if (moveIndex < 0)
            {
                continue;
            }
            MoveUnit(i, x, y);
            moves.Add(new AIMove(_unitInfo[i].unit, x, y, null));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Only considers attacks that the simulation says kill with the unit's minimum damage after
    /// tile effects, buff, level difference and armor, then takes the best-scoring one above 0.
    /// </summary>
    bool FindBestKill(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        UnitInfo.Target usedTarget = UnitInfo.Target.Empty;
        for (int i=0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].done)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            // A use_kill weight of 0 or less excludes the unit from this step; it can still kill
            // through FindBestAttack.
            if (GetWeight(weights, "use_kill", 1.0f) <= 0.0f)
            {
                continue; // skip this unit
            }
            for (int j=0; j < _unitInfo[i].targets.Count; j++)
            {
                int enemyIndex = _unitInfo[i].targets[j].index;
                if (!_enemyInfo[enemyIndex].CanEngage())
                {
                    continue;
                }
                int damage = _unitInfo[i].unit.GetMinDamage();
                damage = CalculateDamageTaken(damage, i, enemyIndex);
                if (damage < _enemyInfo[enemyIndex].health)
                {
                    // we can not kill this unit
                    continue;
                }
                
                float score = CalculateAttackScore(i, weights, _unitInfo[i].targets[j]);
                if (score > maxScore)
                {
                    usedUnit = i;
                    usedTarget = _unitInfo[i].targets[j];
                    maxScore = score;
                }
            }
        }
        if (usedTarget.index >= 0 && usedUnit >= 0)
        {
            Dictionary<string, float> weights = _unitInfo[usedUnit].unit.GetAIWeights();

            // The stand position is chosen here on the stored copy of the target, then the unit
            // moves, the damage is simulated and the action is recorded with the victim.
            MoveTile tile = usedTarget.FindBestPos(weights);
            MoveUnit(usedUnit, tile.x, tile.y);
            AttackUnit(usedUnit, usedTarget.index);
            moves.Add(new AIMove(_unitInfo[usedUnit].unit, tile.x, tile.y, _enemyInfo[usedTarget.index].unit));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Moves one unit toward a free cell from _highValuePositions. Since use_highvaluepos defaults
    /// to 0, only units whose weights set it above 0 take part.
    /// </summary>
    bool FindBestHighValuePos(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        int usedX = -1;
        int usedY = -1;
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].done)
            {
                continue;
            }
            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            if (GetWeight(weights, "use_highvaluepos", 0.0f) <= 0.0f)
            {
                continue; // skip this unit
            }
            if (_highValuePositions.FindIndex(p => p.x == _unitInfo[i].x && p.y == _unitInfo[i].y) >= 0)
            {
                // The unit is pinned: zeroing movesLeft makes the move-based finders skip it for
                // the rest of the plan.
                _unitInfo[i].movesLeft = 0; // if already in high value position, just stay
                continue;
            }
            for (int j = 0; j < _highValuePositions.Count; j++)
            {
                int offset = BoardLogic.Instance.GetOffset(_highValuePositions[j].x, _highValuePositions[j].y);
                if (PlayerOnXY(offset) >= 0)
                {
                    continue; // something is standing there, need to solve a conflict
                }
                int posX = 0;
                int posY = 0;
                // posX/posY get the cell to stop on this turn, which can fall short of the
                // high-value cell when it takes several turns to reach.
                float score = CalculateMoveHighValuePosScore(i, weights, _highValuePositions[j].x, _highValuePositions[j].y, ref posX, ref posY);
                if (score > maxScore)
                {
                    usedUnit = i;
                    maxScore = score;
                    usedX = posX;
                    usedY = posY;
                }
            }
        }
        if (usedUnit >= 0)
        {
            MoveUnit(usedUnit, usedX, usedY);
            moves.Add(new AIMove(_unitInfo[usedUnit].unit, usedX, usedY, null));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Tries every skill tile of every eligible unit and keeps the best score above 0. Units are
    /// skipped if they are on cooldown, have use_skill at 0 or less, have no skill config, or have
    /// an ai skill name without a tile score function.
    /// </summary>
    bool FindBestSkill(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        AttackTile usedSkillTile = null;
        MoveTile usedMoveTile = default(MoveTile);
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].done || _unitInfo[i].unit.GetSkillCooldown() > 0)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            if (GetWeight(weights, "use_skill", 1.0f) <= 0.0f)
            {
                continue; // skip this unit
            }
            JObject skillConfig = _unitInfo[i].unit.GetSkillConfig();
            if (skillConfig == null)
            {
                continue;
            }
            string skill = Utils.JSONGet(skillConfig, "ai", "");
            CalculateSkillScoreFunc calcSkillFunc = MakeSkillScoreFunc(skill);
            // Delegates compare equal when they target the same method on the same instance, so
            // this detects the fallback returned for unknown skill names.
            if (calcSkillFunc == new CalculateSkillScoreFunc(NotAvailableSkill))
            {
                continue;
            }
            for (int j = 0; j < _unitInfo[i].skills.Count; j++)
            {
                // The position from FindBest is what the score function gets as posX/posY and
                // where UseSkill later moves the unit.
                MoveTile closestPos = _unitInfo[i].skills[j].FindBest(weights);
                float score = calcSkillFunc(i, closestPos.x, closestPos.y, weights, _unitInfo[i].skills[j].x, _unitInfo[i].skills[j].y);
                if (score > maxScore)
                {
                    maxScore = score;
                    usedUnit = i;
                    usedSkillTile = _unitInfo[i].skills[j];
                    usedMoveTile = closestPos;
                }
            }
        }
        if (usedUnit >= 0)
        {
            UseSkill(moves, usedUnit, usedMoveTile.x, usedMoveTile.y, usedSkillTile.x, usedSkillTile.y);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same selection as FindBestKill, but any engageable target is allowed and use_kill is not
    /// checked; killing still matters through the kill term of CalculateAttackScore.
    /// </summary>
    bool FindBestAttack(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        UnitInfo.Target usedTarget = UnitInfo.Target.Empty;
        BoardLogic logic = BoardLogic.Instance;
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].done)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            for (int j = 0; j < _unitInfo[i].targets.Count; j++)
            {
                int enemyIndex = _unitInfo[i].targets[j].index;
                if (!_enemyInfo[enemyIndex].CanEngage())
                {
                    continue;
                }
                logic.GetOffset(_enemyInfo[enemyIndex].x, _enemyInfo[enemyIndex].y);
                float score = CalculateAttackScore(i, weights, _unitInfo[i].targets[j]);
                if (score > maxScore)
                {
                    usedUnit = i;
                    usedTarget = _unitInfo[i].targets[j];
                    maxScore = score;
                }
            }
        }
        if (usedTarget.index >= 0 && usedUnit >= 0)
        {
            Dictionary<string, float> weights = _unitInfo[usedUnit].unit.GetAIWeights();

            MoveTile tile = usedTarget.FindBestPos(weights);
            MoveUnit(usedUnit, tile.x, tile.y);
            AttackUnit(usedUnit, usedTarget.index);
            moves.Add(new AIMove(_unitInfo[usedUnit].unit, tile.x, tile.y, _enemyInfo[usedTarget.index].unit));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Last resort: starting from -100000 means almost any reachable free cell wins, so every unit
    /// that still has moves gets moved somewhere, one per pass, until none have moves left.
    /// </summary>
    bool FindBestMove(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = -100000;
        int usedX = -1;
        int usedY = -1;
        BoardLogic logic = BoardLogic.Instance;
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].movesLeft <= 0)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            for (int j = 0; j < _unitInfo[i].moves.Count; j++)
            {
                int moveX = _unitInfo[i].moves[j].x;
                int moveY = _unitInfo[i].moves[j].y;
                int offset = logic.GetOffset(moveX, moveY);
                // The unit's own cell is not skipped, so staying put competes with the other
                // cells.
                if (PlayerOnXY(offset) >= 0 && (_unitInfo[i].x != moveX || _unitInfo[i].y != moveY))
                {
                    continue; // something is standing there, need to solve a conflict
                }

                float score = CalculateMoveScore(i, weights, moveX, moveY, _unitInfo[i].moves[j].cost);
                if (score > maxScore)
                {
                    usedUnit = i;
                    usedX = moveX;
                    usedY = moveY;
                    maxScore = score;
                }
            }
        }
        if (usedUnit >= 0)
        {
            MoveUnit (usedUnit, usedX, usedY);
            moves.Add(new AIMove(_unitInfo[usedUnit].unit, usedX, usedY, null));
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unlike FindBestSkill, the score function here searches all candidate tiles itself and
    /// returns one pair of skill tile and stand position per unit; only teleport has such a
    /// function.
    /// </summary>
    bool FindBestMoveSkill(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        AttackTile usedSkillTile = null;
        MoveTile usedMoveTile = default(MoveTile);
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].done || _unitInfo[i].unit.GetSkillCooldown() > 0)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            if (GetWeight(weights, "use_skill", 1.0f) <= 0.0f)
            {
                continue; // skip this unit
            }
            JObject skillConfig = _unitInfo[i].unit.GetSkillConfig();
            if (skillConfig == null)
            {
                continue;
            }
            string skill = Utils.JSONGet(skillConfig, "ai", "");
            CalculateMoveSkillScoreFunc calcSkillFunc = MakeMoveSkillScoreFunc(skill);
            if (calcSkillFunc == new CalculateMoveSkillScoreFunc(NotAvailableMoveSkill))
            {
                continue;
            }
            MoveTile closestPos;
            AttackTile closestSkillPos;
            float score = calcSkillFunc(i, weights, out closestSkillPos, out closestPos);
            if (score > maxScore)
            {
                maxScore = score;
                usedUnit = i;
                usedSkillTile = closestSkillPos;
                usedMoveTile = closestPos;
            }
        }
        if (usedUnit >= 0)
        {
            UseSkill(moves, usedUnit, usedMoveTile.x, usedMoveTile.y, usedSkillTile.x, usedSkillTile.y);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Approach step: for each unit and engageable enemy it scores a multi-turn path toward attack
    /// range and moves the unit as far along it as chosen this turn. The move is recorded with no
    /// target because the enemy is not yet in reach.
    /// </summary>
    bool FindBestMoveAttack(List<AIMove> moves)
    {
        int usedUnit = -1;
        float maxScore = 0f;
        int usedX = -1;
        int usedY = -1;
        for (int i=0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].movesLeft <= 0)
            {
                continue;
            }

            Dictionary<string, float> weights = _unitInfo[i].unit.GetAIWeights();
            if (GetWeight(weights, "use_moveattack", 1.0f) <= 0.0f)
            {
                continue; // skip this unit
            }
            for (int j=0; j < _enemyInfo.Count; j++)
            {
                if (!_enemyInfo[j].CanEngage())
                {
                    continue;
                }
                int posX = 0;
                int posY = 0;
                float score = CalculateMoveAttackScore(i, weights, j, ref posX, ref posY);

                if (score > maxScore)
                {
                    usedUnit = i;
                    maxScore = score;
                    usedX = posX;
                    usedY = posY;
                }
            }
        }
        if (usedUnit >= 0)
        {
            MoveUnit(usedUnit, usedX, usedY);
            moves.Add(new AIMove(_unitInfo[usedUnit].unit, usedX, usedY, null));
            return true;
        }
        return false;
    }

    /// <summary>
    /// MoveUnit runs before the apply function so effects that read the unit's position, such as
    /// line AoE direction and hit-and-run retreat, see it at the stand cell. The recorded action
    /// carries the skill tile for the client.
    /// </summary>
    void UseSkill(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        MoveUnit(unit, posX, posY);
        moves.Add(new AIMove(_unitInfo[unit].unit, posX, posY, x, y));
        _unitInfo[unit].ConsumeAttack();
        JObject skillConfig = _unitInfo[unit].unit.GetSkillConfig();
        if (skillConfig != null)
        {
            string skill = Utils.JSONGet(skillConfig, "ai", "");
            ApplySkillFunc applySkillFunc = MakeApplySkillFunc(skill);
            applySkillFunc(moves, unit, posX, posY, x, y);
        }
    }

    /// <summary>
    /// Reads the old cell from the record before Move overwrites x and y; swapping these steps
    /// would clear the wrong cell.
    /// </summary>
    void MoveUnit(int index, int x, int y)
    {
        int offset = BoardLogic.Instance.GetOffset(_unitInfo[index].x, _unitInfo[index].y);
        _unitPositions[offset] = PosInfo.empty;
        int newOffset = BoardLogic.Instance.GetOffset(x, y);
        _unitPositions[newOffset] = new PosInfo(index, _player);
        _unitInfo[index].Move(x, y);
    }

    /// <summary>
    /// Order of steps: tile effects of both cells (ignored for a flying unit), then the attacker's
    /// flat bonus, then the level-difference rule, a floor of 1, armor subtraction and a floor of
    /// 0. Example: if the level step gives 0 it is raised to 1, and against armor 2 the result is
    /// 0.
    /// </summary>
    int CalculateDamageTaken(int damage, int unit, int target)
    {
        JObject tileEffectUnit = _unitInfo[unit].unit.CanFly() ? null : BoardLogic.Instance.GetTileEffects(_unitInfo[unit].x, _unitInfo[unit].y);
        JObject tileEffectTarget = _enemyInfo[target].unit.CanFly() ? null : BoardLogic.Instance.GetTileEffects(_enemyInfo[target].x, _enemyInfo[target].y);
        damage = BoardLogic.Instance.ApplyDamageTileEffects(damage, tileEffectUnit, tileEffectTarget);
        damage += _unitInfo[unit].damageBuff;
        damage = Unit.ApplyDamageLevelDifference(damage, _unitInfo[unit].unit.GetLevel(), _enemyInfo[target].unit.GetLevel());
        if (damage < 1)
        {
            damage = 1;
        }
        int realDamage = damage;
        realDamage -= _enemyInfo[target].armor;
        if (realDamage < 0)
        {
            realDamage = 0;
        }
        return realDamage;
    }

    /// <summary>
    /// A damage of -1 means use the attacker's minimum damage; explicit values still go through
    /// CalculateDamageTaken. The attack is counted against attacksLeft.
    /// </summary>
    void AttackUnit(int unit, int target, int damage = -1)
    {
        Unit attackingUnit = _unitInfo[unit].unit;
        if (damage == -1)
        {
            damage = attackingUnit.GetMinDamage();
        }
        damage = CalculateDamageTaken(damage, unit, target);
        ApplyDamage(unit, target, damage);
        _unitInfo[unit].ConsumeAttack();
    }

    /// <summary>
    /// Applies the number as given; on a kill the cell is freed so later passes can move there and
    /// no longer see the unit.
    /// </summary>
    void ApplyDamage(int unit, int target, int damage)
    {
        if (_enemyInfo[target].Damage(damage))
        {
            int offset = BoardLogic.Instance.GetOffset(_enemyInfo[target].x, _enemyInfo[target].y);
            _unitPositions[offset] = PosInfo.empty;
        }
    }

    /// <summary>
    /// Heals at most the missing amount. Example: max 10, health 7 and heal 5 add 3. The index is
    /// into _unitInfo.
    /// </summary>
    void ApplyHeal(int unit, int health)
    {
        int missingHealth = _unitInfo[unit].unit.GetMaxHealth() - _unitInfo[unit].health;
        if (missingHealth > health)
        {
            missingHealth = health;
        }
        _unitInfo[unit].health += missingHealth;
    }

    /// <summary>
    /// A missing key yields the default, so each unit's weights only need to hold the values that
    /// differ from the defaults.
    /// </summary>
    static float GetWeight(Dictionary<string, float> weights, string name, float defaultValue)
    {
        float value;
        if (weights.TryGetValue(name, out value))
        {
            return value;
        }
        return defaultValue;
    }

    /// <summary>
    /// Scores standing on a cell as a weighted sum of: enemies it could hit from there next turn,
    /// being outside the danger zone, how few enemies can attack the cell now, path cost, and the
    /// influence value.
    /// </summary>
    float CalculateMoveScore(int unit, Dictionary<string, float> weights, int x, int y, int cost)
    {
        float numTargets = GetWeight(weights, "num_targets", 1.0f);
        float influence = GetWeight(weights, "influence", 10.0f);
        float numEnemiesTargeting = GetWeight(weights, "num_enemies_targeting", 1.0f);
        float notInDanger = GetWeight(weights, "not_in_danger", 0.0f);
        float moves = GetWeight(weights, "moves", 1.0f);

        BoardLogic logic = BoardLogic.Instance;
        int offset = logic.GetOffset(x, y);
        // The cell must be free or be the unit's current cell.
        Utils.Assert(PlayerOnXY(offset) < 0 || (PlayerOnXY(offset) == _unitInfo[unit].player && _unitInfo[unit].x == x && _unitInfo[unit].y == y));

        // capped at 1
        float scoreNotInDanger = NormalizeScore(!_dangerZone[offset]);
        
        // how many could attack us without moving
        if (_unitInfo[unit].possibleTargets[offset] == null)
        {
            // The cached list is computed once per cell per record and reused for later passes of
            // the same plan.
            List<int> possibleTargets = _possibleTargetsPool.Borrow();
            _unitInfo[unit].possibleTargets[offset] = possibleTargets;
            int origOffset = logic.GetOffset(_unitInfo[unit].x, _unitInfo[unit].y);
            if (origOffset != offset)
            {
                // Temporarily moves the unit in the occupancy map so the flood fill starts with it
                // on the candidate cell and its old cell free; both cells are restored right
                // after.
                _unitPositions[offset] = new PosInfo(unit, _unitInfo[unit].player);
                _unitPositions[origOffset] = PosInfo.empty;
            }
            // Uses the unit's full move, attack and skill ranges from the unit itself rather than
            // what is left this turn, to estimate reach on the next turn.
            logic.FloodFill(_scratchMove, _scratchAttack, _scratchSkill, x, y, _unitInfo[unit].unit.GetMoveRange(), _unitInfo[unit].unit.GetAttackRange(), _unitInfo[unit].unit.GetSkillRange(), _unitInfo[unit].player, _unitInfo[unit].flags, PlayerOnXY);
            for (int i = 0; i < _scratchAttack.Count; i++)
            {
                int enemyOffset = logic.GetOffset(_scratchAttack[i].x, _scratchAttack[i].y);
                int enemyPlayer = _unitPositions[enemyOffset].player;
                if (enemyPlayer >= 0 && enemyPlayer != _unitInfo[unit].player)
                {
                    possibleTargets.Add(_unitPositions[enemyOffset].index);
                }
            }
            if (origOffset != offset)
            {
                _unitPositions[origOffset] = new PosInfo(unit, _unitInfo[unit].player);
                _unitPositions[offset] = PosInfo.empty;
            }
        }
        // Example: 2 possible targets give 2/3, and 3 or more give 1.
        float scoreNumTargets = NormalizeScore(_unitInfo[unit].possibleTargets[offset].Count, 0, 3);

        // capped at 1, but there should be not more than 3 units near
        int numAttacks = 0;
        for (int i = 0; i < _enemyInfo.Count; i++)
        {
            if (_enemyInfo[i].attacks.Exists(t => t.x == x && t.y == y))
            {
                numAttacks++;
            }
        }
        // Inverted: no enemy able to attack the cell gives 1, one gives 0.667 and three or more
        // give 0.
        float scoreNumEnemiesTargeting = NormalizeScore(numAttacks, 3, 0);


        // capped at 0..-2
        float scoreInfluence = NormalizeScore(_influence[offset], 0, -2);

        // capped at 1
        float scoreMoves = NormalizeScore(cost, 30, 0);

        float score = numTargets * scoreNumTargets + notInDanger * scoreNotInDanger + numEnemiesTargeting * scoreNumEnemiesTargeting + moves * scoreMoves + influence * scoreInfluence;
        return score;
    }

    /// <summary>
    /// Weighted sum over kill, damage, retaliation, crowding, target and own health, danger at the
    /// stand cell, path cost, and whether the target belongs to a player. Damage of -1 means
    /// minimum damage, and target arrives by value, so any stand position chosen here stays in this
    /// copy.
    /// </summary>
    float CalculateAttackScore(int unit, Dictionary<string, float> weights, UnitInfo.Target target, int damage = -1)
    {
        float killScore = GetWeight(weights, "kill", 100.0f);
        float damageScore = GetWeight(weights, "damage", 10.0f);
        float canAttackMeScore = GetWeight(weights, "can_attack_me", 1.0f);
        float numAttackersScore = GetWeight(weights, "num_attackers", 1.0f);
        float targetHealthScore = GetWeight(weights, "target_health", 1.0f);
        float myHealthScore = GetWeight(weights, "my_health", 1.0f);
        float inDangerScore = GetWeight(weights, "in_danger", 10.0f);
        float moveCostScore = GetWeight(weights, "move_cost", 10.0f);
        float isPlayerScore = GetWeight(weights, "is_player", 100.0f);
        float notPlayerScore = GetWeight(weights, "not_player", 50.0f);

        BoardLogic logic = BoardLogic.Instance;
        MoveTile bestPos = target.FindBestPos(weights);

        if (damage == -1)
        {
            damage = _unitInfo[unit].unit.GetMinDamage();
        }

        damage = CalculateDamageTaken(damage, unit, target.index);

        // capped at 1
        float scoreKills = NormalizeScore((damage >= _enemyInfo[target.index].health));

        // capped at 14
        float scoreDamage = NormalizeScore(damage, 0, 14);

        // capped at 1
        float scoreCanAttackMe = NormalizeScore((_enemyInfo[target.index].targets.FindIndex(t => t.index == unit) >= 0));

        // capped at 3
        int numAttacks = 0;
        for (int i = 0; i < _unitInfo.Count; i++)
        {
            if (_unitInfo[i].targets.FindIndex(t => t.index == target.index) >= 0)
            {
                numAttacks++;
            }
        }
        // Inverted range 3..1: one of our units able to attack gives 1, two give 0.5, three or
        // more give 0; the attacking unit itself is counted.
        float scoreNumAttackers = NormalizeScore(numAttacks, 3, 1);

        // capped at health & maxHealth
        float scoreTargetHealth = NormalizeScore((_enemyInfo[target.index].health), _enemyInfo[target.index].unit.GetMaxHealth(), 1);

        // capped at 1 & maxHealth
        float scoreMyHealth = NormalizeScore((_unitInfo[unit].health), 1, _unitInfo[unit].unit.GetMaxHealth());

        int moveOffset = logic.GetOffset(bestPos.x, bestPos.y);
        int posOffset = logic.GetOffset(_unitInfo[unit].x, _unitInfo[unit].y);

        // capped at 1
        float scoreInDanger = NormalizeScore(!_dangerZone[moveOffset]);

        // capped at 40
        float scoreMoveCost = NormalizeScore(bestPos.cost, 40, 0);

        Unit targetUnit = _enemyInfo[target.index].unit;
        bool isPlayer = targetUnit.IsPlayer();

        // Exactly one of these two terms is 1, so by default a player target adds 100 and any
        // other target adds 50.
        float scoreIsPlayer = NormalizeScore(isPlayer);
        float scoreNotPlayer = NormalizeScore(!isPlayer);

        float score =
            killScore * scoreKills +
            damageScore * scoreDamage +
            canAttackMeScore * scoreCanAttackMe +
            numAttackersScore * scoreNumAttackers +
            targetHealthScore * scoreTargetHealth +
            myHealthScore * scoreMyHealth +
            inDangerScore * scoreInDanger +
            moveCostScore * scoreMoveCost +
            isPlayerScore * scoreIsPlayer +
            notPlayerScore * scoreNotPlayer;

        return score;
    }

    /// <summary>
    /// Picks the best-scoring tile using the same tile-effect terms as Target.FindBestPos. The loop
    /// reads _scratchMove and the result is read from tiles; every caller passes _scratchMove, so
    /// the index found refers to the same tile. Returns -1 and leaves posX/posY unchanged when no
    /// tile scores above 0.
    /// </summary>
    int PickBestMoveTile(List<MoveTile> tiles, Dictionary<string, float> weights, ref float bestXYScore, ref int posX, ref int posY)
    {
        int usedPosTile = -1;
        bestXYScore = 0f;
        float attackPosOwnAttackScore = GetWeight(weights, "attackPos_attack", 0.1f);
        float attackPosOwnDefenseScore = GetWeight(weights, "attackPos_defense", 0.1f);
        float attackPosOwnBlockedScore = GetWeight(weights, "attackPos_blocked", 1.0f);
        float attackPosOwnHealScore = GetWeight(weights, "attackPos_heal", 0.1f);
        float attackPosOwnSpawnScore = GetWeight(weights, "attackPos_spawn", 0.1f);
        float attackPosOwnLavaScore = GetWeight(weights, "attackPos_lava", -1.0f);

        for (int i = 0; i < _scratchMove.Count; i++)
        {
            JObject cellEffect = BoardLogic.Instance.GetTileEffects(_scratchMove[i].x, _scratchMove[i].y);

            // Non-inverted range 0..30: cost 15 gives 0.5 and 30 or more gives 1, added without a
            // weight.
            float moveScore = NormalizeScore(_scratchMove[i].cost, 0, 30);
            bool hasAttack = cellEffect != null && cellEffect["attack"] != null;
            float attackPosOwnAttack = NormalizeScore(hasAttack);
            bool hasDefense = cellEffect != null && cellEffect["defense"] != null;
            float attackPosOwnDefense = NormalizeScore(hasDefense);
            bool attackPosIsBlocked = BoardLogic.Instance.GetGroundCost(_scratchMove[i].x, _scratchMove[i].y) > 100;
            float attackPosOwnBlocked = NormalizeScore(attackPosIsBlocked);
            float attackPosOwnHeal = NormalizeScore(cellEffect != null && cellEffect["heal"] != null);
            float attackPosOwnSpawn = NormalizeScore(cellEffect != null && cellEffect["spawn"] != null);
            float attackPosOwnLava = NormalizeScore(cellEffect != null && cellEffect["lava"] != null);

            float xyScore =
                moveScore +
                attackPosOwnAttackScore * attackPosOwnAttack +
                attackPosOwnDefenseScore * attackPosOwnDefense +
                attackPosOwnBlockedScore * attackPosOwnBlocked +
                attackPosOwnHealScore * attackPosOwnHeal +
                attackPosOwnSpawnScore * attackPosOwnSpawn +
                attackPosOwnLavaScore * attackPosOwnLava;

            if (xyScore > bestXYScore)
            {
                bestXYScore = xyScore;
                usedPosTile = i;
            }
        }
        if (usedPosTile >= 0)
        {
            posX = tiles[usedPosTile].x;
            posY = tiles[usedPosTile].y;
        }
        return usedPosTile;
    }

    /// <summary>
    /// Returns -1 when no path reaches Manhattan attack range of the target, which can never beat
    /// the caller's starting score of 0.
    /// </summary>
    float CalculateMoveAttackScore(int unit, Dictionary<string, float> weights, int target, ref int posX, ref int posY)
    {
        float turnsScore = GetWeight(weights, "turns", 10.0f);

        int targetX = _enemyInfo[target].x;
        int targetY = _enemyInfo[target].y;
        int turns = BoardLogic.Instance.FindMultiTurnPath(ref _scratchMove, _unitInfo[unit].moves, (x, y) => Math.Abs(x - targetX) + Math.Abs(y - targetY) <= _unitInfo[unit].attackRange, _unitInfo[unit].movesLeft, _unitInfo[unit].player, _unitInfo[unit].flags, PlayerOnXY);
        if (turns < 0)
        {
            return -1;
        }
        // Counts the current turn too. Example: a path result of 2 becomes 3 turns, giving 1 - 2/9
        // = 0.778 and, with the default weight, 7.78 plus the tile score.
        turns++;
        float bestXYScore = 0f;

        if (PickBestMoveTile(_scratchMove, weights, ref bestXYScore, ref posX, ref posY) < 0)
        {
            return -1f;
        }

        float turnScore = NormalizeScore(turns, 10, 1);

        float score =
            turnsScore * turnScore +
            bestXYScore;
        return score;
    }

    /// <summary>
    /// A destination reachable this turn scores turnsScore + 100 (110 with defaults), which
    /// outranks the multi-turn cases, whose tile part comes from PickBestMoveTile instead of the
    /// flat 100.
    /// </summary>
    float CalculateMoveHighValuePosScore(int unit, Dictionary<string, float> weights, int destX, int destY, ref int posX, ref int posY)
    {
        float turnsScore = GetWeight(weights, "hvpturns", 10.0f);

        int turns = 1;
        float turnScore = 1.0f;
        float bestXYScore = 100.0f;
        if (_unitInfo[unit].moves.FindIndex(t => t.x == destX && t.y == destY) < 0)
        {
            // unit can't move to hight value position this turn
            // this is what we will use to calculate number of turns to reach it
            turns = BoardLogic.Instance.FindMultiTurnPath(ref _scratchMove, _unitInfo[unit].moves, (x, y) => x == destX && y == destY, _unitInfo[unit].movesLeft, _unitInfo[unit].player, _unitInfo[unit].flags, PlayerOnXY);
            if (turns < 0)
            {
                return -1f;
            }
            turns++;

            bestXYScore = 0f;
            if (PickBestMoveTile(_scratchMove, weights, ref bestXYScore, ref posX, ref posY) < 0)
            {
                return -1f;
            }
            turnScore = NormalizeScore(turns, 10, 1);
        }
        else
        {
            posX = destX;
            posY = destY;
        }

        float score = turnsScore * turnScore + bestXYScore;
        return score;
    }

    /// <summary>
    /// Adds one random affordable unit on one random free spawn tile and returns true, or returns
    /// false when nothing affordable or no free tile remains. Each unit config read here must
    /// contain an integer spawn cost.
    /// </summary>
    bool SpawnUnits(List<AISpawn> spawns)
    {
        _spawnList.Clear();
        JObject aiSpawnList = BoardLogic.Instance.GetAISpawnList();
        if (aiSpawnList != null)
        {
            foreach (KeyValuePair<string, JToken> n in aiSpawnList)
            {
                JObject config = BoardLogic.Instance.GetUnitTuning(n.Key);
                if (config != null)
                {
                    int cost = (int)config["spawn"];
                    // Example: with 5 points and costs 3 and 4 both qualify; if the 4 is chosen, 1
                    // point is left and the next call finds nothing affordable.
                    if (cost > _spawnPoints)
                    {
                        continue;
                    }
                    _spawnList.Add(n);
                }
            }
        }

        List<Tile> allTiles = BoardLogic.Instance.GetAISpawnTiles();
        _spawnTiles.Clear();
        for (int i=0; i < allTiles.Count; i++)
        {
            if (PlayerOnXY(BoardLogic.Instance.GetOffset(allTiles[i].x, allTiles[i].y)) < 0)
            {
                _spawnTiles.Add(allTiles[i]);
            }
        }
        if (_spawnList.Count == 0 || _spawnTiles.Count == 0)
        {
            // can't spawn anything
            return false;
        }

        // Unit and tile are picked independently with Utils.RandLogic over the counts of the two
        // lists.
        int unitIndex = Utils.RandLogic(0, _spawnList.Count);
        int tileIndex = Utils.RandLogic(0, _spawnTiles.Count);
        spawns.Add(new AISpawn(_spawnList[unitIndex].Key, _spawnList[unitIndex].Value as JObject, _spawnTiles[tileIndex].x, _spawnTiles[tileIndex].y));
        // This makes PlayerOnXY non-negative for the tile, so the next SpawnUnits call drops it
        // from the free tiles; no finder runs after spawning, so the -1 index is not read.
        _unitPositions[BoardLogic.Instance.GetOffset(_spawnTiles[tileIndex].x, _spawnTiles[tileIndex].y)] = new PosInfo(-1, 2); // invalid index, to prevent spawning multiple units on the same tile
        int spawnCost = (int)BoardLogic.Instance.GetUnitTuning(_spawnList[unitIndex].Key)["spawn"];
        _spawnPoints -= spawnCost;
        return true;
    }

    /// <summary>
    /// Linear clamp into 0..1; passing min greater than max inverts it. Examples: (5, 0, 10) gives
    /// 0.5 and (2, 10, 0) gives 1 - 0.2 = 0.8. When min equals max the result is 0 or 1, with no
    /// division.
    /// </summary>
    static float NormalizeScore(float n, float min, float max)
    {
        if (min <= max)
        {
            if (n <= min)
            {
                return 0.0f;
            }
            if (n >= max)
            {
                return 1.0f;
            }
            return (n - min) / (max - min);
        }
        else
        {
            // inverted
            float normalized = NormalizeScore(n, max, min);
            return 1.0f - normalized;
        }
    }

    static float NormalizeScore(bool value)
    {
        if (value)
        {
            return 1.0f;
        }
        return 0.0f;
    }

    #region API

    /// <summary>
    /// Runs a fresh setup and fill pass outside planning and hands back the internal influence
    /// array itself, which the next fill overwrites.
    /// </summary>
    public float[] DrawInfluence()
    {
        InitUnits();
        FloodFill();
        return _influence;
    }

    #endregion

    #region Skills

    delegate void ApplySkillFunc(List<AIMove> moves, int unit, int posX, int posY, int x, int y);

    delegate float CalculateMoveSkillScoreFunc(int unit, Dictionary<string, float> weights, out AttackTile attackTile, out MoveTile moveTile);
    delegate float CalculateSkillScoreFunc(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y);

    /// <summary>
    /// teleport has no case here, so teleporting units are left out of FindBestSkill and handled
    /// only by FindBestMoveSkill.
    /// </summary>
    CalculateSkillScoreFunc MakeSkillScoreFunc(string skill)
    {
        switch (skill)
        {
            case "heal":
                return HealScore;
            case "attack":
                return AttackScore;
            case "armor":
                return ArmorScore;
            case "morph":
                return MorphScore;
            case "3hit":
                return AttackScore; // same as attack
            case "line_aoe":
                return LineAoEScore;
            case "knockback":
                return KnockbackScore;
            case "splash":
                return SplashScore;
            case "hitandrun":
                return HitAndRunScore;
        }
        return NotAvailableSkill;
    }

    /// <summary>
    /// Unknown names and armor apply nothing to the simulation.
    /// </summary>
    ApplySkillFunc MakeApplySkillFunc(string skill)
    {
        switch (skill)
        {
            case "heal":
                return ApplyHeal;
            case "attack":
                return ApplyAttack;
            case "armor":
                return NoOp;
            case "morph":
                return ApplyMorph;
            case "3hit":
                return Apply3Hit;
            case "line_aoe":
                return ApplyLineAoE;
            case "teleport":
                return ApplyTeleport;
            case "knockback":
                return ApplyKnockback;
            case "splash":
                return ApplySplash;
            case "hitandrun":
                return ApplyHitAndRun;
        }
        return NoOp;
    }

    CalculateMoveSkillScoreFunc MakeMoveSkillScoreFunc(string skill)
    {
        switch (skill)
        {
            case "teleport":
                return TeleportScore;
        }
        return NotAvailableMoveSkill;
    }

    /// <summary>
    /// Reads the parameter from the first entry of the skill's actions array, falling back to
    /// defParam when the config, the array or its first entry is missing.
    /// </summary>
    int GetSkillActionParam(int unit, string param, int defParam)
    {
        JObject skillConfig = _unitInfo[unit].unit.GetSkillConfig();
        if (skillConfig != null)
        {
            JArray skillActions = skillConfig["actions"] as JArray;
            if (skillActions != null && skillActions.Count > 0)
            {
                return Utils.JSONGet(skillActions[0] as JObject, param, defParam);
            }
        }
        return defParam;
    }

    #region Calculate skill score

    /// <summary>
    /// Fixed -1 result; FindBestSkill recognises this method by delegate equality and skips the
    /// unit.
    /// </summary>
    float NotAvailableSkill(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        return -1;
    }

    float NotAvailableMoveSkill(int unit, Dictionary<string, float> weights, out AttackTile attackTile, out MoveTile moveTile)
    {
        attackTile = null;
        moveTile = MoveTile.Invalid;
        return -1;
    }

    /// <summary>
    /// The tile must hold a unit of this unit's own player. Example: 3 missing health with a heal
    /// of 5 gives 0.6, times the default weight 10 gives 6; missing at least the heal value gives
    /// the full 10.
    /// </summary>
    float HealScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        float healthGained = GetWeight(weights, "health_gained", 10.0f);

        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player != _unitInfo[unit].player)
        {
            return -1;
        }
        int health = _unitInfo[posInfo.index].health;
        int maxHealth = _unitInfo[posInfo.index].unit.GetMaxHealth();
        if (health >= maxHealth)
        {
            return -1;
        }
        int healValue = GetSkillActionParam(unit, "health", 0);
        float score = NormalizeScore(maxHealth - health, 0, healValue);

        return healthGained * score;
    }

    /// <summary>
    /// Rejects empty, same-player and wild cells, targets outside this pass's targets list and
    /// targets that cannot be engaged. The score uses the stored Target, so its stand cell comes
    /// from FindBestPos, not from posX/posY.
    /// </summary>
    float AttackScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player < 0 || posInfo.player == _unitInfo[unit].player)
        {
            return -1;
        }
        if (posInfo.player == 0)
        {
            // do not attack wild units with skill
            return -1;
        }
        int index = _unitInfo[unit].targets.FindIndex(t => t.index == posInfo.index);
        if (index < 0)
        {
            return -1;
        }
        if (!_enemyInfo[posInfo.index].CanEngage())
        {
            return -1;
        }

        return CalculateAttackScore(unit, weights, _unitInfo[unit].targets[index]);
    }

    /// <summary>
    /// Walks distance cells from the stand cell in the direction given by
    /// Actions.CalculateLineAoEDirection. Every cell must be on the board and hold a non-ally, or
    /// the whole option scores -1; otherwise it sums one attack score per cell using the skill's
    /// damage. Example: with distance 2 both cells must be occupied by non-allies.
    /// </summary>
    float LineAoEScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        if (posX == x && posY == y)
        {
            return -1; // fast branch - can't attack self
        }
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player < 0 || posInfo.player == _unitInfo[unit].player)
        {
            return -1;
        }
        if (!_enemyInfo[posInfo.index].CanEngage())
        {
            return -1;
        }

        int dirX;
        int dirY;
        Actions.CalculateLineAoEDirection(posX, posY, x, y, out dirX, out dirY);

        int distance = GetSkillActionParam(unit, "distance", 1);
        int damage = GetSkillActionParam(unit, "damage", 0);
        int posX2 = posX;
        int posY2 = posY;
        float targetsScore = 0f;
        for (int i = 0; i < distance; i++)
        {
            posX2 += dirX;
            posY2 += dirY;
            if (!BoardLogic.Instance.IsValid(posX2, posY2))
            {
                return -1;
            }
            PosInfo posInfo2 = _unitPositions[BoardLogic.Instance.GetOffset(posX2, posY2)];
            if (posInfo2.player < 0 || posInfo2.player == _unitInfo[unit].player)
            {
                return -1;
            }
            // A fixed stand position is used, so FindBestPos is skipped and the move-cost term
            // counts cost 0.
            targetsScore += CalculateAttackScore(unit, weights, new UnitInfo.Target(posInfo2.index, posX, posY), damage);
        }
        return targetsScore;
    }

    /// <summary>
    /// Valid only against a non-wild, engageable enemy that Actions.FindPositionToSlideTo can push
    /// and that is already in this unit's targets; the score is that of a normal attack.
    /// </summary>
    float KnockbackScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player <= 0 || posInfo.player == _unitInfo[unit].player)
        {
            // do not use the skill on neutral units
            return -1;
        }
        if (!_enemyInfo[posInfo.index].CanEngage())
        {
            return -1;
        }

        Unit target = _enemyInfo[posInfo.index].unit;
        int distance = GetSkillActionParam(unit, "distance", 1);
        int posX2;
        int posY2;
        int xLandingPos;
        int yLandingPos;
        if (!Actions.FindPositionToSlideTo(null, target, posX, posY, x, y, distance, out posX2, out posY2, out xLandingPos, out yLandingPos))
        {
            return -1;
        }
        int index = _unitInfo[unit].targets.FindIndex(t => t.index == posInfo.index);
        if (index < 0)
        {
            return -1;
        }

        return CalculateAttackScore(unit, weights, _unitInfo[unit].targets[index]);
    }

    /// <summary>
    /// Scores one neighbour of the splash target; off-board, empty, same-player or wild cells give
    /// -1.
    /// </summary>
    float SplashScoreInternal(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        if (!BoardLogic.Instance.IsValid(x, y))
        {
            return -1;
        }
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player <= 0 || posInfo.player == _unitInfo[unit].player)
        {
            return -1;
        }

        return CalculateAttackScore(unit, weights, new UnitInfo.Target(posInfo.index, posX, posY));
    }

    /// <summary>
    /// Needs a positive main-target score and at least one positive neighbour, so splash is chosen
    /// only when it hits two or more enemies; the result is the main score plus the positive
    /// neighbour scores.
    /// </summary>
    float SplashScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        float mainScore = AttackScore(unit, posX, posY, weights, x, y);
        if (mainScore <= 0)
        {
            return -1;
        }
        float targetsScore = 0f;
        float score1 = SplashScoreInternal(unit, posX, posY, weights, x + 1, y);
        float score2 = SplashScoreInternal(unit, posX, posY, weights, x - 1, y);
        float score3 = SplashScoreInternal(unit, posX, posY, weights, x, y + 1);
        float score4 = SplashScoreInternal(unit, posX, posY, weights, x, y - 1);
        if (score1 > 0)
        {
            targetsScore += score1;
        }
        if (score2 > 0)
        {
            targetsScore += score2;
        }
        if (score3 > 0)
        {
            targetsScore += score3;
        }
        if (score4 > 0)
        {
            targetsScore += score4;
        }
        if (targetsScore == 0)
        {
            return -1;
        }
        targetsScore += mainScore;
        return targetsScore;
    }

    /// <summary>
    /// Looks for a retreat cell after attacking from posX/posY: occupancy is swapped so the flood
    /// fill starts with the unit on the stand cell, and it keeps the free cell whose influence is
    /// strictly higher (less negative) than the stand cell's. Occupancy is restored before
    /// returning, so scoring through this leaves the map unchanged.
    /// </summary>
    bool FindPositionToHitAndRun(int unit, int posX, int posY, out int newX, out int newY)
    {
        int unitX = _unitInfo[unit].x;
        int unitY = _unitInfo[unit].y;

        int posOffset = BoardLogic.Instance.GetOffset(unitX, unitY);
        int newPosOffset = BoardLogic.Instance.GetOffset(posX, posY);
        PosInfo posInfo = _unitPositions[posOffset];
        PosInfo newPosInfo = _unitPositions[newPosOffset];
        _unitPositions[posOffset] = newPosInfo;
        _unitPositions[newPosOffset] = posInfo;

        // The reach of the retreat comes from the skill's move parameter, 10 when absent.
        int moveRange = GetSkillActionParam(unit, "move", 10);
        BoardLogic.Instance.FloodFill(_scratchMove, null, null, posX, posY, moveRange, 0, 0, _unitInfo[unit].player, _unitInfo[unit].flags, PlayerOnXY);
        float bestScore = _influence[newPosOffset];
        int index = -1;
        for (int i = 0; i < _scratchMove.Count; i++)
        {
            int offset = BoardLogic.Instance.GetOffset(_scratchMove[i].x, _scratchMove[i].y);
            if (PlayerOnXY(offset) >= 0)
            {
                continue; // can't hit and run to cell which has units on it
            }
            float score = _influence[offset];
            if (score > bestScore)
            {
                index = i;
                bestScore = score;
            }
        }

        _unitPositions[posOffset] = posInfo;
        _unitPositions[newPosOffset] = newPosInfo;
        if (index >= 0)
        {
            newX = _scratchMove[index].x;
            newY = _scratchMove[index].y;
            return true;
        }
        newX = -1;
        newY = -1;
        return false;
    }

    /// <summary>
    /// Needs both a valid attack and a retreat cell; the retreat is not kept and ApplyHitAndRun
    /// searches again after the attack is applied.
    /// </summary>
    float HitAndRunScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        float mainScore = AttackScore(unit, posX, posY, weights, x, y);
        if (mainScore <= 0)
        {
            return -1;
        }

        int moveX;
        int moveY;
        if (FindPositionToHitAndRun(unit, posX, posY, out moveX, out moveY))
        {
            return mainScore;
        }

        return -1;
    }

    /// <summary>
    /// Every tile scores 1, so among several armor units and tiles the first one reaching 1 wins,
    /// and any other skill scoring above 1 takes precedence.
    /// </summary>
    float ArmorScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        return 1;
    }

    float MorphScore(int unit, int posX, int posY, Dictionary<string, float> weights, int x, int y)
    {
        float mainScore = AttackScore(unit, posX, posY, weights, x, y);
        if (mainScore < 0)
        {
            return mainScore;
        }

        PosInfo target = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        // ApplyMorph sets this flag in the simulation, so one enemy is not chosen for morph twice
        // in the same plan.
        if (_enemyInfo[target.index].morphed)
        {
            return -1;
        }

        return mainScore;
    }

    /// <summary>
    /// For each engageable enemy, treats each free, standable skill tile as a teleport landing with
    /// the cost of its closest stand position, searches a multi-turn path from those into attack
    /// range, and scores the tile PickBestMoveTile picks. Tiles the unit could reach by walking
    /// this turn are dropped.
    /// </summary>
    float TeleportScore(int unit, Dictionary<string, float> weights, out AttackTile attackTile, out MoveTile moveTile)
    {
        attackTile = null;
        moveTile = MoveTile.Invalid;
        float turnsScore = GetWeight(weights, "turns", 10.0f);
        float bestScore = -1;
        int bestPosX = -1;
        int bestPosY = -1;
        for (int i=0; i < _enemyInfo.Count; i++)
        {
            if (_enemyInfo[i].CanEngage())
            {
                int targetX = _enemyInfo[i].x;
                int targetY = _enemyInfo[i].y;
                
                // teleport to this attack position and see if we can attack from there
                _scratchTeleport.Clear();
                List<AttackTile> skills = _unitInfo[unit].skills;
                for (int k=0; k < skills.Count; k++)
                {
                    if (PlayerOnXY(BoardLogic.Instance.GetOffset(skills[k].x, skills[k].y)) >= 0)
                    {
                        // something is standing there
                        // we can't teleport there
                        // do not count this possibility
                        continue;
                    }
                    if (!BoardLogic.Instance.CanStandOnTile(_unitInfo[unit].unit, skills[k].x, skills[k].y))
                    {
                        // this tile is blocked
                        // we can't teleport there
                        // do not count this possibility
                        continue;
                    }
                    MoveTile closestMove = skills[k].FindClosest();
                    _scratchTeleport.Add(new MoveTile(skills[k].x, skills[k].y, closestMove.cost));
                }
                int turns = BoardLogic.Instance.FindMultiTurnPath(ref _scratchMove, _scratchTeleport, (x, y) => Math.Abs(x - targetX) + Math.Abs(y - targetY) <= _unitInfo[unit].attackRange, _unitInfo[unit].movesLeft, _unitInfo[unit].player, _unitInfo[unit].flags, PlayerOnXY);
                if (turns < 0)
                {
                    continue;
                }

                int posX = -1;
                int posY = -1;
                float bestXYScore = 0f;
                if (PickBestMoveTile(_scratchMove, weights, ref bestXYScore, ref posX, ref posY) < 0)
                {
                    continue;
                }

                // do not count tile we already occupy
                if (_unitInfo[unit].moves.FindIndex(t => t.x == posX && t.y == posY) >= 0)
                {
                    continue;
                }

                turns++;
                // note that turns are increased by 1 compared to BoardLogic.FindMultiPathTurn
                // because we need to take into account bringing to a tile from skills list to another tile
                // on the very next turn

                float turnScore = NormalizeScore(turns, 10, 1);
                
                float score = turnsScore * turnScore + bestXYScore;
                if (score > bestScore)
                {
                    bestScore = score;
                    bestPosX = posX;
                    bestPosY = posY;
                }
            }
        }
        // The winning position is mapped back to the skill tile with those coordinates; if it is
        // not among the skill tiles the result is -1. With no candidate at all, -1 is returned
        // with a null attackTile, which the caller's check for a score above 0 filters out.
        if (bestScore > 0)
        {
            int skillIndex = _unitInfo[unit].skills.FindIndex(t => t.x == bestPosX && t.y == bestPosY);
            if (skillIndex < 0)
            {
                return -1;
            }
            attackTile = _unitInfo[unit].skills[skillIndex];
            moveTile = attackTile.FindClosest();
        }
        return bestScore;
    }

    #endregion

    #region Apply skill

    void NoOp(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
    }

    /// <summary>
    /// The occupant index is read as an index into _unitInfo, matching HealScore's same-player
    /// check.
    /// </summary>
    void ApplyHeal(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        int healValue = GetSkillActionParam(unit, "health", 0);
        ApplyHeal(posInfo.index, healValue);
    }

    /// <summary>
    /// Goes through AttackUnit, so minimum damage, the CalculateDamageTaken rules and one use of
    /// attacksLeft apply.
    /// </summary>
    void ApplyAttack(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        AttackUnit(unit, posInfo.index);
    }

    /// <summary>
    /// Only marks the target; no damage is simulated.
    /// </summary>
    void ApplyMorph(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        int index = _unitPositions[BoardLogic.Instance.GetOffset(x, y)].index;
        _enemyInfo[index].morphed = true;
    }

    void Apply3Hit(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        int index = _unitPositions[BoardLogic.Instance.GetOffset(x, y)].index;
        // ApplyDamage applies this amount directly, so armor and tile effects are not subtracted.
        // Example: damage 2 removes 6 health.
        int damage = GetSkillActionParam(unit, "damage", 0);
        // because attack is 3 hits, we multiply it by 3
        ApplyDamage(unit, index, damage * 3);
    }

    void ApplyLineAoE(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        int dirX;
        int dirY;
        // After UseSkill's MoveUnit the unit's x and y equal posX/posY, so this is the direction
        // from the stand cell that the scoring used.
        Actions.CalculateLineAoEDirection(_unitInfo[unit].x, _unitInfo[unit].y, x, y, out dirX, out dirY);
        int distance = GetSkillActionParam(unit, "distance", 1);
        int damage = GetSkillActionParam(unit, "damage", 0);
        int posX2 = posX;
        int posY2 = posY;
        // Relies on LineAoEScore having rejected lines that leave the board; every non-ally on the
        // line, wild units included, takes the raw skill damage.
        for (int i = 0; i < distance; i++)
        {
            posX2 += dirX;
            posY2 += dirY;
            PosInfo posInfo2 = _unitPositions[BoardLogic.Instance.GetOffset(posX2, posY2)];
            if (posInfo2.player >= 0 && posInfo2.player != _unitInfo[unit].player)
            {
                ApplyDamage(unit, posInfo2.index, damage);
            }
        }
    }

    void ApplyTeleport(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        // UseSkill has already moved the unit to the stand cell; this moves it again to the chosen
        // skill tile.
        MoveUnit(unit, x, y);
    }

    void ApplyKnockback(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        ApplyAttack(moves, unit, posX, posY, x, y);

        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player < 0)
        {
            return; // the attack killed the target and emptied its cell
        }
        Unit target = _enemyInfo[posInfo.index].unit;
        int distance = GetSkillActionParam(unit, "distance", 1);
        int posX2;
        int posY2;
        int xLandingPos;
        int yLandingPos;
        if (!Actions.FindPositionToSlideTo(null, target, posX, posY, x, y, distance, out posX2, out posY2, out xLandingPos, out yLandingPos))
        {
            return;
        }

        // move target too
        int offsetOld = BoardLogic.Instance.GetOffset(x, y);
        int offsetNew = BoardLogic.Instance.GetOffset(posX2, posY2);
        if (offsetOld != offsetNew)
        {
            _unitPositions[offsetOld] = PosInfo.empty;
            _unitPositions[offsetNew] = posInfo;
        }
    }

    /// <summary>
    /// Neighbours that are off the board, empty, same-player or wild are skipped; others take the
    /// skill damage through AttackUnit, which also uses one attack each.
    /// </summary>
    void ApplySplashInternal(int unit, int x, int y, int damage)
    {
        if (!BoardLogic.Instance.IsValid(x, y))
        {
            return;
        }
        PosInfo posInfo = _unitPositions[BoardLogic.Instance.GetOffset(x, y)];
        if (posInfo.player <= 0 || posInfo.player == _unitInfo[unit].player)
        {
            return;
        }

        AttackUnit(unit, posInfo.index, damage);
    }

    /// <summary>
    /// The main target takes a normal minimum-damage attack first, then each of the four orthogonal
    /// neighbours takes the skill's damage value.
    /// </summary>
    void ApplySplash(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        ApplyAttack(moves, unit, posX, posY, x, y);

        int damage = GetSkillActionParam(unit, "damage", 0);
        ApplySplashInternal(unit, x + 1, y, damage);
        ApplySplashInternal(unit, x - 1, y, damage);
        ApplySplashInternal(unit, x, y + 1, damage);
        ApplySplashInternal(unit, x, y - 1, damage);
    }

    /// <summary>
    /// The attack is resolved before the retreat search so a kill frees its cell; the retreat is
    /// recorded as a second action with no target.
    /// </summary>
    void ApplyHitAndRun(List<AIMove> moves, int unit, int posX, int posY, int x, int y)
    {
        ApplyAttack(moves, unit, posX, posY, x, y);

        int moveX;
        int moveY;
        if (FindPositionToHitAndRun(unit, posX, posY, out moveX, out moveY))
        {
            MoveUnit(unit, moveX, moveY);
            moves.Add(new AIMove(_unitInfo[unit].unit, moveX, moveY, null));
        }
    }

    #endregion

    #endregion

    public struct AIMove
    {
        // note that we only return the final position, not all intermediate steps
        // client will have to run its own pathfinding algo to get a list of steps (this is done to minimize memory garbage at server)

        public int posX; // where unit is at (after moving to new position)
        public int posY;
        public Unit unit; // unit to move

        // for move:
        //   nothing to animate (well, move)
        // for attack:
        //   animate action
        public Unit target;

        // for skills which target a tile:
        //   animate action
        public int skillX;
        public int skillY;

        /// <summary>
        /// Move or attack action; a null target means a plain move, and skillX/skillY of -1 mean no
        /// skill tile.
        /// </summary>
        public AIMove(Unit u, int x, int y, Unit t)
        {
            unit = u;
            posX = x;
            posY = y;
            target = t;
            skillX = -1;
            skillY = -1;
        }

        /// <summary>
        /// Skill action; the skill tile goes to the client and target stays null.
        /// </summary>
        public AIMove(Unit u, int x, int y, int skillX_, int skillY_)
        {
            unit = u;
            posX = x;
            posY = y;
            target = null;
            skillX = skillX_;
            skillY = skillY_;
        }
    }

    /// <summary>
    /// One unit to create: its type key, its entry from the AI spawn list, and the tile to place it
    /// on.
    /// </summary>
    public struct AISpawn
    {
        public string unitType;
        public JObject unitConfig;
        public int x;
        public int y;

        public AISpawn(string unitType_, JObject unitConfig_, int x_, int y_)
        {
            unitType = unitType_;
            unitConfig = unitConfig_;
            x = x_;
            y = y_;
        }
    }

    /// <summary>
    /// Rebuilt by InitUnits and never reordered during a plan, so indices stored in _unitPositions
    /// and Target stay valid; killed units keep their record at 0 health, and CanEngage filters
    /// them out.
    /// </summary>
    List<UnitInfo> _unitInfo = new List<UnitInfo>(16);
    List<UnitInfo> _enemyInfo = new List<UnitInfo>(16);

    // count of units for each cell/cost
    // when there are bunch of units at in one cell/cost, AI should resolve it wisely
    PosInfo[] _unitPositions;

    // goodness of position for AI
    float[] _influence;
    /// <summary>
    /// True for each cell that some enemy not yet done can move to or attack this turn.
    /// </summary>
    bool[] _dangerZone;

    /// <summary>
    /// The side this AI plans for; MoveUnit writes it into the occupancy map.
    /// </summary>
    int _player = 2;

    Newtonsoft.Json.Linq.JObject _defaultWeights = new Newtonsoft.Json.Linq.JObject();
    JObject _aiRoles;
    /// <summary>
    /// Spawn budget for the current plan, loaded from the board and reduced by each spawn.
    /// </summary>
    int _spawnPoints;
    List<KeyValuePair<string, JToken>> _spawnList = new List<KeyValuePair<string, JToken>>();
    List<Tile> _spawnTiles = new List<Tile>();
    /// <summary>
    /// Filled by CacheHighValuePositions and cleared by Reset.
    /// </summary>
    List<Tile> _highValuePositions = new List<Tile>();
    /// <summary>
    /// Cleared at the end of each CalculateMoves and set again by Reset.
    /// </summary>
    bool _affinityTurn = true;
}
