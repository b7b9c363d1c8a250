/*
 * Keeps the state of one board piece built from a JSON config: its position, owner, level, health,
 * moves and attacks for the turn, and skill cooldown. Most stats are read from the config and then
 * passed through the unit's modifiers, which are kept in priority order. The results are clamped
 * at zero. Reachable move, attack and skill tiles are cached, and BoardLogic.FloodFill recomputes
 * them only after a change to moves, attacks or turn marks them dirty. Skills are config objects
 * whose "?" condition lists, actions and mods are checked by CanSkill and applied by UseSkill.
 * Damage runs DoAttack → ApplyDamage → CalculateDamageTaken, and the modifiers on both sides are
 * notified.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;

// Unit logic
public class Unit
{
    /// <summary>
    /// Held as a plain object and only handed to UnityInterface; null until SetGameObject is
    /// called.
    /// </summary>
    private object _gameObject;

    private string _id;
    private List<MoveTile> _moveTiles;
    private List<AttackTile> _attackTiles;
    private List<AttackTile> _skillTiles;
    /// <summary>
    /// Set by anything that changes position-independent reach (moves, attacks, turn, polymorph);
    /// FloodFill clears it after rebuilding the three tile lists.
    /// </summary>
    private bool _tilesDirty;
    private JObject _config;
    private int _x;
    private int _y;
    private int _player;
    private int _level;
    private int _health;
    private int _movesLeft;
    private int _attacksLeft;
    /// <summary>
    /// Turns left before the skill can be used; CanSkill allows a skill only when this is 0 or
    /// below.
    /// </summary>
    private int _skillCooldown;
    /// <summary>
    /// Turned off when an AI role gives "use_skill" a weight of 0 or less; it also hides the skill
    /// icon in UpdateInterface.
    /// </summary>
    private bool _isSkillEnabled;
    private string _role;
    private bool _isPlayer;
    private bool _dead;
    private bool _done;
    private JArray _aiRoles;
    private string _posAffinity;
    /// <summary>
    /// Non-global modifiers, kept sorted by ascending Priority so every stat pass applies them in
    /// that order.
    /// </summary>
    private List<IModifier> _buffs = new List<IModifier>();
    /// <summary>
    /// Global modifiers this unit created; they live on the board via AddGlobalModifier, not in
    /// _buffs.
    /// </summary>
    private List<IModifier> _globalBuffs = new List<IModifier>();
    private Dictionary<string, float> _aiWeights = new Dictionary<string, float>();
    /// <summary>
    /// Shared by all units and filled once by Init from the SkillId enum names.
    /// </summary>
    private static string[] _skillNames;

    public enum SkillId
    {
        move_diagonally,
        attack_diagonally,
        heal,

        /// <summary>
        /// Not a skill: its integer value is the number of skills above it, and Init uses it as the
        /// array length.
        /// </summary>
        MaxSkills
    }

    /// <summary>
    /// Roles are merged in array order, so when two roles set the same weight key the later role
    /// wins. Passives go through AddModifier one by one, so a passive added earlier can veto a
    /// later one. Health starts at the raw config "health" before any passive exists. Needs
    /// BoardLogic.AITuning and BoardLogic.Instance to be ready.
    /// </summary>
    public Unit(JObject unitConfig, string id, int x, int y, int level, int player, JArray aiRoles, string posAffinity)
    {
        _config = unitConfig;

        _id = id;
        _x = x;
        _y = y;

        _level = level;
        _player = player;
        _health = GetMaxHealth();
        _skillCooldown = 0;
        _isSkillEnabled = true;

        _aiRoles = aiRoles;
        if (aiRoles != null)
        {
            JObject aiRolesConfig = (JObject)BoardLogic.AITuning["Roles"];
            for (int i = 0; i < aiRoles.Count; i++)
            {
                string roleName = (string)aiRoles[i];
                if (aiRolesConfig[roleName] is JObject roleConfig)
                {
                    foreach (var pair in roleConfig)
                    {
                        _aiWeights[pair.Key] = (float)pair.Value;
                        if (pair.Key == "use_skill")
                        {
                            // Example: a role with "use_skill": 0 disables the skill; a later role
                            // with 0.5 would enable it again.
                            _isSkillEnabled = ((float)pair.Value) > 0.0f;
                        }
                    }
                }
            }
        }
        _posAffinity = posAffinity;

        if (unitConfig["passives"] is JArray passives)
        {
            for (int i = 0; i < passives.Count; i++)
            {
                JObject passive = (JObject)passives[i];
                var mod = ModifierFactory.Make(this, this, passive);
                if (mod != null)
                {
                    AddModifier(mod);
                }
            }
        }

        // Setup move tiles list with max capacity.
        int boardSize = BoardLogic.Instance.GetBoardSize();
        // Capacity is the board size only to avoid regrowth; FloodFill refills these lists in
        // place.
        _moveTiles = new List<MoveTile>(boardSize);
        _attackTiles = new List<AttackTile>(boardSize);
        _skillTiles = new List<AttackTile>(boardSize);
        _tilesDirty = true;
    }

    /// <summary>
    /// Safe to call repeatedly; only the first call builds the table, e.g. index 2 becomes "heal".
    /// </summary>
    public static void Init()
    {
        if (_skillNames != null)
        {
            return;
        }

        int maxSkills = (int)SkillId.MaxSkills;
        _skillNames = new string[maxSkills];
        for (int i = 0; i < maxSkills; i++)
        {
            _skillNames[i] = ((SkillId)i).ToString();
        }
    }

    public void OnDead()
    {
        _dead = true;
    }

    // Set the unity Gameobject representing the unit.
    public void SetGameObject(object obj)
    {
        _gameObject = obj;
        // Refreshes the display at once so the new object shows current stats.
        UpdateInterface();
    }

    // Set this unit is controlled by a human.
    public void SetPlayerAvatar()
    {
        _isPlayer = true;
    }

    // Change player ownership of this unit.
    public void ChangePlayer(int newPlayer)
    {
        _player = newPlayer;

        // Player 1 faces -90 degrees on Z and every other player faces 90.
        UnityInterface.SetUnitDefaultRotation(GameObject, /*Y:*/0.0f, /*Z:*/newPlayer == 1 ? -90.0f : 90.0f);
    }

    /// <summary>
    /// Does nothing until a game object is set. The damage range is shown with the bonus added to
    /// both ends: mindmg 2, maxdmg 4, bonus 1 displays 3 to 5. The icon stays empty unless the unit
    /// has a skill and the skill is enabled.
    /// </summary>
    public void UpdateInterface()
    {
        if (_gameObject != null)
        {
            int bonusDamage = GetBonusDamage();
            string icon = "";
            JObject skillConfig = GetSkillConfig();
            if (skillConfig != null && _isSkillEnabled)
            {
                icon = (string)skillConfig["ui"]["icon"];
            }
            UnityInterface.SetUnitInfo(_gameObject, /*damage minimum:*/GetMinDamage() + bonusDamage, /*damage maximum:*/GetMaxDamage() + bonusDamage, /*health:*/GetHealth(), /*maxHealth:*/GetMaxHealth(), /*icon:*/icon, /*cooldown:*/GetSkillCooldown());
        }
    }

    public JObject GetConfig() {
        return _config;
    }

    /// <summary>
    /// Resets moves to the modified move range and attacks to one, and marks the tiles dirty. _done
    /// takes whatever UnityInterface returns after clearing the done state.
    /// </summary>
    public void StartNewTurn(bool myTurn)
    {
        _movesLeft = GetMoveRange();
        _attacksLeft = 1;
        _tilesDirty = true;
        _done = UnityInterface.SetUnitsMovesDone(GameObject, false);

        // Reduce skill cooldown on self turn start.
        if (myTurn && _skillCooldown > 0)
        {
            // The cooldown step is 1 passed through SkillCooldown modifiers, so a modifier
            // returning 2 removes two turns; ReduceSkillCooldown keeps the result at or above 0.
            int cooldown = ModifyStat(IModifier.ModType.SkillCooldown, 1);
            ReduceSkillCooldown(cooldown);
        }

        // Apply modifiers
        for (int i = 0; i < _buffs.Count;)
        {
            if (_buffs[i].StartNewTurn(myTurn))
            {
                ++i;
                continue;
            }
        }
    }

    /// <summary>
    /// Second pass over the modifiers, run after StartNewTurn, again in priority order.
    /// </summary>
    public void PostStartNewTurn(bool myTurn)
    {
        for (int i = 0; i < _buffs.Count; ++i)
        {
            _buffs[i].PostStartNewTurn(myTurn);
        }
    }

    /// <summary>
    /// Every current modifier may veto the new one through OnAddModifier. A global modifier goes to
    /// the board and is not inserted into _buffs.
    /// </summary>
    public void AddModifier(IModifier buff)
    {
        if (!OnAddModifier(buff))
        {
            return;
        }

        if (buff.IsGlobal)
        {
            // Register global modifier to the board logic.
            BoardLogic.Instance.AddGlobalModifier(GetPlayer(), buff);
            _globalBuffs.Add(buff);
            return;
        }

        int index = _buffs.Count;

        // Sort by priority.
        for (; index > 0; index--)
        {
            if (_buffs[index - 1].Priority <= buff.Priority)
            {
                break;
            }
        }
        _buffs.Insert(index, buff);
    }

    /// <summary>
    /// End is called before removal; only _buffs is searched, so a global modifier is not removed
    /// from here.
    /// </summary>
    public void RemoveModifier(IModifier buff)
    {
        buff.End();
        _buffs.Remove(buff);
    }

    /// <summary>
    /// Exact type match: a subclass of modifierType does not count.
    /// </summary>
    public bool HasModifier(Type modifierType)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            if (_buffs[i].GetType().Equals(modifierType))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the live list, so callers see and affect later changes.
    /// </summary>
    public List<IModifier> GetModifiers()
    {
        return _buffs;
    }

    /// <summary>
    /// Each modifier receives the previous modifier's result, and the clamp to 0 happens only once
    /// at the end. Example: 3 through -5 then +4 gives -2 then 2, so 2 is returned.
    /// </summary>
    public int ModifyStat(IModifier.ModType modType, int stat)
    {
        int result = stat;
        for (int i = 0; i < _buffs.Count; i++)
        {
            result = _buffs[i].Modify(modType, result);
        }

        if (result < 0)
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// Same fold as ModifyStat for damage against a target; GetBonusDamage passes a null target and
    /// 0 damage to read the pure modifier bonus.
    /// </summary>
    public int ModifyDamage(int damage, Unit target)
    {
        int result = damage;
        for (int i = 0; i < _buffs.Count; i++)
        {
            result = _buffs[i].ModifyDamage(result, target);
        }

        if (result < 0)
        {
            result = 0;
        }

        return result;
    }

    /// <summary>
    /// originator may be null for damage with no source unit.
    /// </summary>
    void OnAttacked(Unit originator, int damageTaken, bool fromAttack)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            _buffs[i].OnAttacked(originator, damageTaken, fromAttack);
        }
    }

    void OnAttack(Unit target, int damageTaken, bool fromAttack)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            _buffs[i].OnAttack(target, damageTaken, fromAttack);
        }
    }

    /// <summary>
    /// The first modifier that returns false cancels the action, and later modifiers are not asked.
    /// </summary>
    bool OnSkillAction(ActionDelegate action)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            if (!_buffs[i].OnSkillAction(action))
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Any one modifier returning false rejects the new modifier.
    /// </summary>
    bool OnAddModifier(IModifier mod)
    {
        for (int i = 0; i < _buffs.Count; i++)
        {
            if (!_buffs[i].OnAddModifier(mod))
            {
                return false;
            }
        }

        return true;
    }

    public bool IsMorphed()
    {
        return HasModifier(typeof(PolymorphModifier));
    }

    public bool IsStunned()
    {
        return HasModifier(typeof(StunModifier));
    }

    public bool CanMoveDiagonally()
    {
        return HasModifier(typeof(DiagonalMoveModifier));
    }

    public bool CanMoveInitialTurn()
    {
        return HasModifier(typeof(InitialTurnMoveModifier));
    }

    public bool CanJumpBlocking()
    {
        return HasModifier(typeof(JumpBlockingModifier));
    }

    public bool IsInvisible()
    {
        return HasModifier(typeof(InvisibleModifier));
    }

    public void ConsumeAllMoves()
    {
        ConsumeMoves(GetMovesLeft());
    }

    /// <summary>
    /// Asking for more than remain leaves 0 instead of going negative, e.g. 2 left and 5 consumed
    /// gives 0.
    /// </summary>
    public void ConsumeMoves(int moves)
    {
        if (moves > _movesLeft)
        {
            _movesLeft = 0;
        }
        else
        {
            _movesLeft -= moves;
        }
        _tilesDirty = true;
    }

    /// <summary>
    /// Returns false while moves remain. With an attack left it refreshes the tiles and stays not
    /// done if any attack tile holds an enemy or any skill tile passes CanSkill. Allies on attack
    /// tiles do not count. Otherwise it marks the unit done through UnityInterface.
    /// </summary>
    public bool CheckAllMovesDone()
    {
        if (_movesLeft > 0)
        {
            return false;
        }

        if (_attacksLeft > 0)
        {
            // Can still do actions if there's someone to attack or skill.
            FloodFill();
            for (int i = 0; i < AttackTiles.Count; i++)
            {
                Unit other = BoardLogic.Instance.GetUnitAtTile(AttackTiles[i].x, AttackTiles[i].y);
                if (other != null && other.GetPlayer() != GetPlayer())
                {
                    return false;
                }
            }

            for (int i = 0; i < SkillTiles.Count; i++)
            {
                if (CanSkill(SkillTiles[i].x, SkillTiles[i].y))
                {
                    return false;
                }
            }
        }

        _done = UnityInterface.SetUnitsMovesDone(GameObject, true);
        return true;
    }

    /// <summary>
    /// Giving any moves clears _done; setting 0 keeps it only if it was already true. The display
    /// is not updated here.
    /// </summary>
    public void SetMovesLeft(int moves)
    {
        _movesLeft = moves;
        _tilesDirty = true;
        _done = _done && moves == 0;
    }

    public void SetAttacksLeft(int attacks)
    {
        _attacksLeft = attacks;
        _tilesDirty = true;
    }

    public void ConsumeAllAttacks()
    {
        ConsumeAttacks(GetAttacksLeft());
    }

    /// <summary>
    /// Asserts the count is not more than the attacks left; the subtraction itself has no clamp.
    /// </summary>
    public void ConsumeAttacks(int attacks)
    {
        Utils.Assert(attacks <= GetAttacksLeft());
        _attacksLeft -= attacks;
        _tilesDirty = true;
    }

    /// <summary>
    /// Returns the cached tiles unless they are dirty or force is set. With no attacks left both
    /// ranges are 0, the attack and skill lists are cleared, and null lists are passed so only move
    /// tiles are rebuilt.
    /// </summary>
    public void FloodFill(bool force = false)
    {
        if (!_tilesDirty && !force)
        {
            return;
        }

        bool canAttack = GetAttacksLeft() > 0;
        int attackRange = canAttack ? GetAttackRange() : 0;
        int skillRange = canAttack ? GetSkillRange() : 0;

        if (canAttack)
        {
            BoardLogic.Instance.FloodFill(_moveTiles, _attackTiles, _skillTiles, GetX(), GetY(), GetMovesLeft(), attackRange, skillRange, GetPlayer(), GetFloodFillFlags(), /* Specific target */null);
        }
        else
        {
            _attackTiles.Clear();
            _skillTiles.Clear();
            BoardLogic.Instance.FloodFill(_moveTiles, null, null, GetX(), GetY(), GetMovesLeft(), attackRange, skillRange, GetPlayer(), GetFloodFillFlags(), /* Specific target */null);
        }

        _tilesDirty = false;
    }

    public void SetFloodFillDirty()
    {
        _tilesDirty = true;
    }

    /// <summary>
    /// Refreshes the cache first, so the answer reflects moves left and modifier-driven move flags.
    /// </summary>
    public bool CanMove(int x, int y)
    {
        FloodFill();
        return _moveTiles.Exists(t => t.x == x && t.y == y);
    }

    public bool IsSkillEnabled()
    {
        return _isSkillEnabled;
    }

    /// <summary>
    /// Checks in this order: cooldown, target type, the skill's top-level "?" conditions, then
    /// succeeds if any action passes its own conditions and CanDo. Failing that, it succeeds if the
    /// tile holds a unit and any mod's conditions pass. Example: target "ally" on an empty tile
    /// fails at the switch.
    /// </summary>
    public bool CanSkill(int x, int y)
    {
        if (_skillCooldown > 0)
        {
            return false;
        }

        string targetType = GetSkillTargetType();
        Unit tileUnit = BoardLogic.Instance.GetUnitAtTile(x, y);

        switch (targetType)
        {
            // An accepted tile breaks out of the switch; anything else falls to return false. An
            // unknown target type accepts any tile.
            case "enemy": if (tileUnit != null && tileUnit.GetPlayer() != GetPlayer()) break; return false;
            case "ally": if (tileUnit == null || tileUnit.GetPlayer() != GetPlayer()) return false; break;
            case "empty": if (tileUnit == null) break; return false;
            default: break;
        }

        JObject skillConfig = GetSkillConfig();
        // The "?" entry lists condition names; a missing or non-array value becomes null and
        // passes.
        JArray checks = skillConfig["?"] as JArray;
        if (!CheckSkillConditions(checks, tileUnit, x, y))
        {
            return false;
        }

        JArray actions = skillConfig["actions"] as JArray;
        if (actions != null)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                JObject actionConfig = (JObject)actions[i];
                if (CheckSkillConditions(actionConfig["?"] as JArray, tileUnit, x, y) && ActionFactory.Make(actionConfig).CanDo(actionConfig, this, x, y))
                {
                    return true;
                }
            }
        }

        JArray mods = skillConfig["mods"] as JArray;
        if (tileUnit != null && mods != null)
        {
            for (int i = 0; i < mods.Count; i++)
            {
                JObject modConfig = (JObject)mods[i];
                if (CheckSkillConditions(modConfig["?"] as JArray, tileUnit, x, y))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// A null list passes. Otherwise every named condition must hold, with this unit as source, and
    /// checking stops at the first failure.
    /// </summary>
    public bool CheckSkillConditions(JArray conditions, Unit target, int x, int y)
    {
        bool valid = true;
        if (conditions != null)
        {
            for (int i = 0; i < conditions.Count; i++)
            {
                if (!ConditionFactory.Make((string)conditions[i]).Invoke(/*source=*/ this, target, x, y))
                {
                    valid = false;
                    break;
                }
            }
        }
        return valid;
    }

    /// <summary>
    /// The target unit is looked up once before any action runs, so mods go to that same Unit even
    /// if an action changed the tile. For each action, the target's modifiers can cancel it through
    /// OnSkillAction; on an empty tile the actions go ahead. The cooldown is not touched here.
    /// </summary>
    public void UseSkill(int x, int y)
    {
        // Apply actions
        Unit unit = BoardLogic.Instance.GetUnitAtTile(x, y);

        JObject skillConfig = GetSkillConfig();
        if (skillConfig == null)
        {
            return;
        }

        if (!CheckSkillConditions(skillConfig["?"] as JArray, unit, x, y))
        {
            return;
        }

        JArray actions = skillConfig["actions"] as JArray;
        if (actions != null)
        {
            for (int i = 0; i < actions.Count; i++)
            {
                JObject actionConfig = (JObject)actions[i];
                if (CheckSkillConditions(actionConfig["?"] as JArray, unit, x, y))
                {
                    var action = ActionFactory.Make(actionConfig);
                    if (action.CanDo(actionConfig, this, x, y))
                    {
                        bool actionHandled = true;
                        if (unit != null)
                        {
                            actionHandled = unit.OnSkillAction(action);
                        }
                        if (actionHandled)
                        {
                            action.Do(actionConfig, this, x, y);
                        }
                    }
                }
            }
        }

        // Add modifiers
        JArray mods = skillConfig["mods"] as JArray;
        if (unit != null && mods != null)
        {
            for (int i = 0; i < mods.Count; i++)
            {
                JObject modConfig = (JObject)mods[i];
                if (CheckSkillConditions(modConfig["?"] as JArray, unit, x, y))
                {
                    var mod = ModifierFactory.Make(this, unit, modConfig);
                    if (mod != null)
                    {
                        unit.AddModifier(mod);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the index in AttackTiles, or -1 when the target's tile is not reachable for an
    /// attack.
    /// </summary>
    public int FindAttackTile(Unit target)
    {
        FloodFill();
        int x = target.GetX(), y = target.GetY();
        return _attackTiles.FindIndex(tile => tile.x == x && tile.y == y);
    }

    public int FindSkillTile(int x, int y)
    {
        FloodFill();
        return _skillTiles.FindIndex(tile => tile.x == x && tile.y == y);
    }

    /// <summary>
    /// Adds one point per level of difference: 5 damage at level 3 against level 1 gives 7. The
    /// result can go below zero; the caller floors it.
    /// </summary>
    public static int ApplyDamageLevelDifference(int damage, int originatorLevel, int targetLevel)
    {
        // Basic linear modifier
        damage += (originatorLevel - targetLevel);
        return damage;
    }

    /// <summary>
    /// Order: tile effects, attacker damage modifiers, attacker TargetArmor on this unit's armor,
    /// level difference, floor at 1, minus armor, floor at 0, this unit's DamageTaken modifiers,
    /// cap at current health. Example: 4 damage, armor 2, level 2 against 3 gives 3, then 1; with 1
    /// health left it returns 1. A null originator skips the tile, attacker and level steps.
    /// </summary>
    public int CalculateDamageTaken(Unit originator, int damage)
    {
        if (originator != null)
        {
            damage = BoardLogic.Instance.ApplyDamageTileEffects(damage, originator, this);
        }

        int armor = GetArmor();
        if (originator != null)
        {
            damage = originator.ModifyDamage(damage, this);
            armor = originator.ModifyStat(IModifier.ModType.TargetArmor, armor);
            damage = ApplyDamageLevelDifference(damage, originator.GetLevel(), GetLevel());
        }

        if (damage < 1)
        {
            damage = 1;
        }

        int totalDamage = damage;
        totalDamage -= armor;

        if (totalDamage < 0)
        {
            totalDamage = 0;
        }

        totalDamage = ModifyStat(IModifier.ModType.DamageTaken, totalDamage);

        // Damage taken cannot be larger than the remaining health.
        int remainingHealth = GetHealth();
        if (totalDamage > remainingHealth)
        {
            totalDamage = remainingHealth;
        }

        return totalDamage;
    }

    /// <summary>
    /// Modifiers on both sides are told the final capped damage before health drops. God mode skips
    /// the subtraction but still registers the hurt unit and shows text. This method does not call
    /// OnDead.
    /// </summary>
    public int ApplyDamage(Unit originator, int damage, bool fromAttack)
    {
        Utils.Assert(damage >= 0);
        int totalDamage = CalculateDamageTaken(originator, damage);

        originator?.OnAttack(this, totalDamage, fromAttack);
        OnAttacked(originator, totalDamage, fromAttack);

        if (!BoardLogic.Instance.GodMode())
        {
            _health -= totalDamage;
        }

        BoardLogic.Instance.Combat_RegisterUnitHurt(this);

        if (totalDamage > 0)
        {
            ScreenManager.Instance.HUDScreen.SpawnDriftText(this, totalDamage.ToString(), fromAttack);
        }

        return totalDamage;
    }

    /// <summary>
    /// Healing is capped at raw max minus raw current health: max 10, health 7, heal 5 gives 3. If
    /// health is above max the gap is negative and the heal becomes 0.
    /// </summary>
    public int ApplyHealth(Unit healer, int health)
    {
        Utils.Assert(health >= 0);
        int missingHealth = GetMaxHealth() - _health;
        if (health > missingHealth)
        {
            health = missingHealth;
        }

        if (health < 0)
        {
            health = 0;
        }

        if (health > 0)
        {
            ScreenManager.Instance.HUDScreen.SpawnHealthDriftText(this, health.ToString());
        }

        _health += health;
        return health;
    }

    /// <summary>
    /// Swapping the config changes every config-read stat at once; moves are reset from the new
    /// move range, while health and modifiers are kept.
    /// </summary>
    public void Polymorph(JObject newConfig)
    {
        _config = newConfig;
        _movesLeft = GetMoveRange();
        _attacksLeft = 1;
        _tilesDirty = true;

        BoardLogic.Instance.SpawnUnitPrefab(this);
    }

    public void SetXY(int x, int y)
    {
        _x = x;
        _y = y;
    }

    public void CheatMoves()
    {
        _movesLeft = 100;
    }

    // Getters
    public string GetUnitType()
    {
        return _id;
    }

    public int GetX()
    {
        return _x;
    }

    public int GetY()
    {
        return _y;
    }

    public int GetPlayer()
    {
        return _player;
    }

    public bool GetIsDone()
    {
        return _done;
    }

    public int GetMovesLeft()
    {
        return _movesLeft;
    }

    public int GetAttacksLeft()
    {
        return _attacksLeft;
    }

    public JArray GetAIRoles()
    {
        return _aiRoles;
    }

    public string GetPosAffinity()
    {
        return _posAffinity;
    }

    public JArray GetTags()
    {
        return _config["tags"] as JArray;
    }

    /// <summary>
    /// Raw health passed through Health modifiers, so the displayed value can differ from _health.
    /// </summary>
    public int GetHealth()
    {
        int health = _health;
        health = ModifyStat(IModifier.ModType.Health, health);
        if (health < 0)
        {
            health = 0;
        }

        return health;
    }

    public bool IsDead()
    {
        return _dead;
    }

    /// <summary>
    /// Modifier bonus from a zero-damage fold, plus the tile's "attack" value unless the unit
    /// flies; e.g. modifiers +1 on a tile with attack 2 give 3.
    /// </summary>
    public int GetBonusDamage()
    {
        int bonusDamage = ModifyDamage(0, null);
        if (!CanFly())
        {
            JObject modifier = BoardLogic.Instance.GetTileEffects(GetX(), GetY());
            if (modifier != null)
            {
                int attack = Utils.JSONGet(modifier, "attack", 0);
                bonusDamage += attack;
            }
        }
        return bonusDamage;
    }

    /// <summary>
    /// Same pattern as GetBonusDamage, using Armor modifiers and the tile's "defense".
    /// </summary>
    public int GetBonusArmor()
    {
        int bonusArmor = ModifyStat(IModifier.ModType.Armor, 0);
        if (!CanFly())
        {
            JObject modifier = BoardLogic.Instance.GetTileEffects(GetX(), GetY());
            if (modifier != null)
            {
                int defense = Utils.JSONGet(modifier, "defense", 0);
                bonusArmor += defense;
            }
        }
        return bonusArmor;
    }

    public int GetBonusMoves()
    {
        return ModifyStat(IModifier.ModType.MovementRange, 0);
    }

    public int GetBonusAttackRange()
    {
        return ModifyStat(IModifier.ModType.AttackRange, 0);
    }

    public int GetBonusLevel()
    {
        return ModifyStat(IModifier.ModType.Level, 0);
    }

    public int GetMinDamage()
    {
        return (int)(GetConfig()["mindmg"]);
    }

    /// <summary>
    /// A missing "maxdmg" falls back to "mindmg", giving a fixed damage value.
    /// </summary>
    public int GetMaxDamage()
    {
        JObject config = GetConfig();
        JToken maxDamage = config["maxdmg"];
        if (maxDamage == null)
        {
            return (int)config["mindmg"];
        }

        return (int)maxDamage;
    }

    public int GetArmor()
    {
        int armor = Utils.JSONGet(GetConfig(), "armor", 0);

        // Apply modifiers.
        armor = ModifyStat(IModifier.ModType.Armor, armor);
        return armor;
    }

    public int DoAttack(Unit target)
    {
        int damage = RollDamage();

        int damageDone = target.ApplyDamage(this, damage, /*fromAttack*/true);

        return damageDone;
    }

    public int RollDamage()
    {
        int minDamage = GetMinDamage(), maxDamage = GetMaxDamage();
        // The upper argument is maxdmg plus one.
        int damageStat = Utils.RandLogic(minDamage, maxDamage + 1);

        return damageStat;
    }

    public int GetMaxHealth()
    {
        return (int)(GetConfig()["health"]);
    }

    public JObject GetSkillConfig()
    {
        return _config["skill"] as JObject;
    }

    /// <summary>
    /// Returns -1 when there is no skill, so ResetSkillCooldown then leaves a cooldown that
    /// CanSkill does not block on.
    /// </summary>
    public int GetSkillMaxCooldown()
    {
        JObject skillConfig = GetSkillConfig();
        if (skillConfig != null)
        {
            return (int)skillConfig["cooldown"];
        }

        return -1;
    }

    public int GetSkillCooldown()
    {
        return _skillCooldown;
    }

    public void ResetSkillCooldown()
    {
        _skillCooldown = GetSkillMaxCooldown();
    }

    /// <summary>
    /// Never drops below 0.
    /// </summary>
    public void ReduceSkillCooldown(int cooldown)
    {
        _skillCooldown -= cooldown;
        if (_skillCooldown < 0)
        {
            _skillCooldown = 0;
        }
    }

    public int GetMoveRange()
    {
        int moveRange = (int)(GetConfig()["move"]);
        moveRange = ModifyStat(IModifier.ModType.MovementRange, moveRange);
        return moveRange;
    }

    public int GetAttackRange()
    {
        int attackRange = (int)(GetConfig()["attack"]);
        attackRange = ModifyStat(IModifier.ModType.AttackRange, attackRange);
        return attackRange;
    }

    public int GetSkillRange()
    {
        JObject skillConfig = GetSkillConfig();
        // Range 0 when there is no skill or no "range".
        return skillConfig != null ? Utils.JSONGet(skillConfig, "range", 0) : 0;
    }

    public string GetSkillTargetType()
    {
        JObject skillConfig = GetSkillConfig();
        // Defaults to "enemy" both with no skill and with no "target" key.
        return skillConfig != null ? Utils.JSONGet(skillConfig, "target", "enemy") : "enemy";
    }

    public string GetPrefab()
    {
        return (string)(GetConfig()["prefab"]);
    }

    public int GetSpawnCost()
    {
        // Units without a "spawn" entry cost 2.
        return Utils.JSONGet(GetConfig(), "spawn", /*default:*/2);
   }

    /// <summary>
    /// Level modifiers apply here, so the level difference used in damage reflects the buffs.
    /// </summary>
    public int GetLevel()
    {
        return ModifyStat(IModifier.ModType.Level, _level);
    }

    public int GetSkillLevel()
    {
        return GetLevel();
    }

    public Dictionary<string, float> GetAIWeights()
    {
        return _aiWeights;
    }

    public bool CanFly()
    {
        return Utils.JSONGet(GetConfig(), "fly", false);
    }

    public bool IsPlayer()
    {
        return _isPlayer;
    }

    /// <summary>
    /// Bitmask of BoardLogic.MoveFlags; diagonal and jump come from modifiers, fly from the config.
    /// </summary>
    public uint GetFloodFillFlags()
    {
        uint flags = 0;
        if (CanMoveDiagonally())
        {
            flags |= (uint)BoardLogic.MoveFlags.DIAGONAL;
        }
        if (CanJumpBlocking())
        {
            flags |= (uint)BoardLogic.MoveFlags.JUMP_BLOCKING;
        }
        if (CanFly())
        {
            flags |= (uint)BoardLogic.MoveFlags.FLY;
        }
        return flags;
    }

    /// <summary>
    /// These expose the live cached lists, which may be stale until FloodFill runs after a change.
    /// </summary>
    public List<MoveTile> MoveTiles { get => _moveTiles; }
    public List<AttackTile> AttackTiles { get => _attackTiles; }
    public List<AttackTile> SkillTiles { get => _skillTiles; }
    public object GameObject { get => _gameObject; }
}
