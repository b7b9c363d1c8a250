/*
 * Runs the rules of a turn-based tactics match on a grid board: it loads the JSON tunings and a
 * saved team document, builds a mission's tiles and units, turns taps and drags into moves,
 * attacks and skills, alternates the two sides' turns and checks victory and defeat each frame.
 * Unit placement lives in _unitsPositions and _units, and every change of occupancy goes through
 * DirtyUnits so that cached flood fills and the danger zone are recomputed. Reachable, attackable
 * and skill tiles all come from one set of flood-fill routines that share preallocated buffers, so
 * each fill must finish before another starts. Scene objects arrive asynchronously through
 * UnityInterface callbacks, and Update holds gameplay back until the environment and every pending
 * prefab have arrived. Each action is appended to a replay document, which PlayReplay later feeds
 * back through Replay_NextMove with the same mission and random seed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

/// <summary>
/// The constructor stores itself in the static _instance, so the board built last is the one that
/// the static accessors return.
/// </summary>
public class BoardLogic
{
    // Debug colors
    static RGBA COLOR_MOVE_PLAYER              = new RGBA(0.0f, 0.0f, 1.0f, 1.0f); // Blue
    /// <summary>
    /// Drawn on move tiles that already hold a unit, and only when the selected unit belongs to the
    /// side whose turn it is.
    /// </summary>
    static RGBA COLOR_MOVE_OCCUPIED_PLAYER     = new RGBA(0.4f, 0.4f, 0.4f, 0.8f); // Gray
    static RGBA COLOR_ATTACK_PLAYER            = new RGBA(0.5f, 0.2f, 0.2f, 0.8f); // Dark Red
    static RGBA COLOR_ATTACK_POSSIBLE_PLAYER   = new RGBA(0.6f, 0.1f, 0.1f, 1.0f); // Dark Red
    static RGBA COLOR_ATTACK_ACTIVE_PLAYER     = new RGBA(1.0f, 0.0f, 0.0f, 1.0f); // Red
    static RGBA COLOR_SKILL_PLAYER             = new RGBA(0.7f, 0.7f, 0.3f, 0.8f); // Gray - Yellow
    static RGBA COLOR_SKILL_ACTIVE_PLAYER      = new RGBA(1.0f, 1.0f, 0.0f, 1.0f); // Yellow
    static RGBA COLOR_MOVE_ENEMY               = new RGBA(0.2f, 0.2f, 0.5f, 0.8f); // Blue
    static RGBA COLOR_ATTACK_ENEMY             = new RGBA(0.5f, 0.2f, 0.2f, 0.8f); // Red
    static RGBA COLOR_ATTACK_ACTIVE_ENEMY      = new RGBA(0.5f, 0.2f, 0.2f, 0.8f);
    static RGBA COLOR_SKILL_ENEMY              = new RGBA(0.5f, 0.5f, 0.0f, 0.8f); // Gray - Yellow
    static RGBA COLOR_SKILL_ACTIVE_ENEMY       = new RGBA(0.5f, 0.5f, 0.0f, 0.8f);
    /// <summary>
    /// Spawn markers drawn by SpawnSummonHighlights use the available colour, or the blocked colour
    /// when a summon cannot go there.
    /// </summary>
    static RGBA COLOR_SPAWN_POINT_AVAILABLE    = new RGBA(1.0f, 1.0f, 1.0f, 1.0f);
    static RGBA COLOR_SPAWN_POINT_BLOCKED      = new RGBA(0.5f, 0.5f, 0.5f, 0.8f);

    /// <summary>
    /// _width and _height size every per-tile array in the constructor and define offsets as x *
    /// _height + y, so they must not change after construction. With 5 by 7 the board has 35 tiles.
    /// </summary>
    public int _width  = 5;
    public int _height = 7;

    /// <summary>
    /// A saved team document whose "version" differs from this number is discarded in
    /// LoadOrCreateTeamDoc and replaced by the default document.
    /// </summary>
    int _teamDocVersion = 7;
    /// <summary>
    /// The code tests this with &lt; 0 to record into _replay and with &gt;= 0 to play back from
    /// it. Right after the first action is read it holds 1, which Replay_NextMove uses to add an
    /// extra opening delay.
    /// </summary>
    int _replaying = -1;      // -1 = not replaying, else index of next move to play

    /// <summary>
    /// Units that took damage since the last Combat_CheckForDeath. Only units in this list are
    /// checked for death and removed from the board.
    /// </summary>
    List<Unit> _unitsHurt = new List<Unit>();
    /// <summary>
    /// Units already on the board whose prefab spawn waits for a countdown. Update counts each one
    /// down and spawns it when it reaches zero.
    /// </summary>
    List<DelayedUnit> _delayedUnits = new List<DelayedUnit>();

    /// <summary>
    /// Unit ids the player summoned this mission, in order, one entry per successful spawn.
    /// GetUnitsSpawned returns this list itself.
    /// </summary>
    List<string> _playerSpawnedUnits = new List<string>();

    /// <summary>
    /// Pairs a countdown with its unit. Because it is a struct, an element read from the list is a
    /// copy, so Update writes a new element back instead of changing the time in place.
    /// </summary>
    struct DelayedUnit
    {
        public float timeToSpawn;
        public Unit unit;
        public DelayedUnit(float t, Unit u)
        {
                timeToSpawn = t;
                unit = u;
        }
    }


    // AI
    List<AI.AIMove> _aiMoves = new List<AI.AIMove>(16);
    /// <summary>
    /// Spawns the AI planned in CalculateMoves. AI_NextMove carries them out after every queued
    /// move has played.
    /// </summary>
    List<AI.AISpawn> _aiSpawns = new List<AI.AISpawn>(4);
    /// <summary>
    /// Toggled by ToggleNoAI. When it is false, player 2's turn computes no moves and does not
    /// count as an AI turn, either for the automatic end of turn in Update or for hiding the danger
    /// zone.
    /// </summary>
    bool _aiEnabled = true;

    // Dragging
    List<Tile> _dragHistory = new List<Tile>(16);
    /// <summary>
    /// Preview path from the dragged unit to the tile the drag points at. OnDrag rebuilds it only
    /// when the pointer enters a new tile.
    /// </summary>
    List<Tile> _dragPath = new List<Tile>(16);
    /// <summary>
    /// Tiles that flash while dragging: the hovered target, or each attack or skill target that can
    /// be reached from the previewed tile.
    /// </summary>
    List<Tile> _dragFlashing = new List<Tile>(16);
    /// <summary>
    /// Every scene object this class created for tiles and units, kept so that ClearUnityObjects
    /// can destroy them all between missions.
    /// </summary>
    List<System.Object> _unityObjects = new List<System.Object>(16*16);

    // Room For Improvement
    int[] _groundCosts;
    /// <summary>
    /// SetTile copies the per-tile costs from the tile tuning. Air costs replace ground costs in
    /// the move fill for flying units, and _attackCosts drives the attack and skill fills.
    /// </summary>
    int[] _airCosts;
    int[] _attackCosts;
    /// <summary>
    /// Each tile's "effects" object from the tuning, or null. The keys "spawn", "heal" and "lava"
    /// are read at turn end, and "attack" and "defense" are read when damage is adjusted.
    /// </summary>
    JObject[] _tileEffects;
    /// <summary>
    /// Whose turn it is: 1 for the player and 2 for the AI. It starts at 1 and indexes the
    /// two-element spawn arrays as _currentTurn - 1.
    /// </summary>
    int _currentTurn = 1;
    /// <summary>
    /// Current spawn points per side, index 0 for player 1 and index 1 for player 2. Summoning a
    /// unit costs its tuning "spawn" value.
    /// </summary>
    int[] _spawnPoints = new int[2];
    /// <summary>
    /// Copies of the starting spawn points, kept unchanged while _spawnPoints is spent.
    /// </summary>
    int[] _initialSpawnPoints = new int[2];
    /// <summary>
    /// True during the placement phase at the start of a mission. Player summons must then use the
    /// start tiles, and EndTurn returns to player 1 instead of passing to the AI.
    /// </summary>
    bool _initialTurn = true;
    /// <summary>
    /// Points each side gains when its turn ends, except at the end of the placement phase.
    /// </summary>
    int[] _spawnPointsPerTurn   = new int[2];
    /// <summary>
    /// One modifier list per side, index 0 for the player and 1 for the AI. Each modifier is told
    /// when a unit of its side dies.
    /// </summary>
    List<IModifier>[] _globalModifiers = new List<IModifier>[2];

    // Gameplay
    bool _dangerZoneDirty  = true;
    /// <summary>
    /// Whether the danger zone, the tiles the opposing units can reach or hit, is drawn.
    /// _dangerZoneDirty marks that it must be recomputed before it is shown again.
    /// </summary>
    bool _dangerZoneVisible = false;
    /// <summary>
    /// Work list of danger tiles. RefreshDangerZone fills it, then empties it while splitting it
    /// into islands.
    /// </summary>
    List<Tile> _dangerZone = new List<Tile>();
    /// <summary>
    /// Tiles of the island being grown, reused for each island.
    /// </summary>
    List<Tile> _dangerZoneIsland;
    /// <summary>
    /// Pool of line objects, one per island. Objects beyond the current island count stay inactive
    /// and are reused later.
    /// </summary>
    List<System.Object> _dangerZoneObjects = new List<System.Object>();
    /// <summary>
    /// Scene object spawned for each tile, indexed by board offset, so that reloading a tile can
    /// destroy the previous one.
    /// </summary>
    object[] _tileObjects;

    // Tunings
    JObject _tilesTuning;
    /// <summary>
    /// Tuning documents loaded once by LoadJSON. Most of them are exposed through the static
    /// accessors below.
    /// </summary>
    JObject _mapsTuning;
    JObject _unitsTuning;
    JObject _missionsTuning;
    JObject _aiTuning;
    JObject _campaignTuning;
    JObject _energyTuning;
    JObject _levelsTuning;
    JObject _skillTreeTuning;
    JObject _equipmentTuning;
    JObject _cratesTuning;
    JObject _passiveTuning;
    JObject _dialogueTuning;
    JObject _challengesTuning;
    /// <summary>
    /// Persistent team document holding unit levels, the player's equipment and the danger-zone
    /// flag "dz". It is saved to team.json.
    /// </summary>
    JObject _teamDoc;
    /// <summary>
    /// The replay being recorded or played: the mission, the random seed, the player configuration
    /// and equipment, and the ordered "moves" array.
    /// </summary>
    JObject _replay;
    /// <summary>
    /// Last player unit selected during playback. A run of actions by the same unit selects it only
    /// once and pauses only before the first of them.
    /// </summary>
    Unit _replayUnit = null;
    /// <summary>
    /// Asks Update to read the next replay action on a later frame rather than inside the current
    /// call chain.
    /// </summary>
    bool _replayMovePending;

    delegate void ReplayOperation();

    /// <summary>
    /// A replay action waiting for its delay. Update subtracts the frame time and runs op once the
    /// delay reaches zero.
    /// </summary>
    class ReplayMove
    {
            public ReplayOperation op;
            public float delay;

            public ReplayMove(ReplayOperation o, float d)
            {
                    op = o;
                    delay = d;
            }
    }

    /// <summary>
    /// At most one action waits at a time, and assigning a new one replaces any that is still
    /// pending.
    /// </summary>
    ReplayMove _replayMove = null;

    // Mission / Scene setup
    public string _missionId = "";

    /// <summary>
    /// Tile where the player's avatar is placed, read from the mission's "playerSpawn".
    /// </summary>
    Tile _playerSpawnPoint   = new Tile(0, 0);
    /// <summary>
    /// Tiles where the player may summon after the placement phase.
    /// </summary>
    List<Tile> _unitSpawnPoints;
    /// <summary>
    /// Tiles where the AI may spawn units.
    /// </summary>
    List<Tile> _aiSpawnTiles;
    /// <summary>
    /// Tiles allowed for the player's summons during the placement phase.
    /// </summary>
    List<Tile> _startSpawnPoints;
    /// <summary>
    /// The mission's "spawn_ai_list", or null when the mission has none. CanAISpawn also needs at
    /// least one AI spawn tile.
    /// </summary>
    JObject _aiSpawnList;
    /// <summary>
    /// Number of turns the player must reach to win. Any value of 0 or below, such as the default
    /// -1, turns this victory off.
    /// </summary>
    int _turnsToVictory      = -1;
    /// <summary>
    /// Units marked "target" in the mission. All enemy targets must die for a win; any friendly
    /// target dying, the avatar included, loses the match.
    /// </summary>
    List<Unit> _enemyTargets = new List<Unit>();
    List<Unit> _friendlyTargets = new List<Unit>();

    /// <summary>
    /// Server time taken when the mission load was requested.
    /// </summary>
    long _timeInMission;

    // Victory Conditions
    struct VictoryPosition
    {
            public int x;
            public int y;
            /// <summary>
            /// A value above 0 turns the condition on. For the hold position it is how many
            /// consecutive player turns a player unit must stay on x, y; for the instant position
            /// it only acts as a flag.
            /// </summary>
            public int turns;
    }
    VictoryPosition _victoryPosition;
    /// <summary>
    /// Consecutive starts of the player's turn with a player unit on the hold tile. It resets to 0
    /// when the tile is empty or held by another side.
    /// </summary>
    int _turnsOnVictoryPosition = 0;
    // Instant Victory Condition
    VictoryPosition _instantVictoryPosition;
    /// <summary>
    /// Set by Combat_Move when a player 1 unit steps onto the treasure tile, and checked on each
    /// frame by Update.
    /// </summary>
    bool _instantVictoryPositionAchieved = false;
    // Victory Text
    string _victoryConditionText = null;
    // Flood Fill algorithm

    public delegate int GetPlayerOnXY(int offset);
    /// <summary>
    /// Predicate that FindMultiTurnPath uses to end the search at a wanted tile.
    /// </summary>
    public delegate bool IsMultiTurnDestination(int x, int y);
    /// <summary>
    /// Examines one neighbour while an attack or skill fill expands. x, y is the tile being
    /// expanded and newX, newY is the neighbour; the other arguments carry the firing position and
    /// costs of the node.
    /// </summary>
    public delegate void FloodFillFunc(int x, int y, int newX, int newY, int posX, int posY, int cost, int movementCost);
    public delegate void UnitVisitor(Unit unit);

    /// <summary>
    /// Cost table for the current move fill. It points at either _groundCosts or _airCosts.
    /// </summary>
    int[] _costs;
    /// <summary>
    /// Returns the owning player of the unit at a board offset, or a negative number when the tile
    /// is empty. The fill treats a negative result as free.
    /// </summary>
    GetPlayerOnXY _playerUnitOnXY;

    /// <summary>
    /// Best move cost found per offset during the current fill, or -1 when the tile was not
    /// reached. The attack fill reports only tiles still at -1.
    /// </summary>
    int[] _visited;
    /// <summary>
    /// Visited marks for one seed's attack or skill fill. FindMultiTurnPath also borrows
    /// _visitedAttack to mark tiles already saved as starting points for the next round.
    /// </summary>
    bool[] _visitedAttack;
    bool[] _visitedSkill;
    /// <summary>
    /// Parent tile per offset, written whenever a tile's cost improves and read backwards by
    /// FloodFillBuildPath.
    /// </summary>
    FloodFillPath[] _floodFillPath;
    int[] _floodFillTurns;
    /// <summary>
    /// Queue of tiles to expand. Items are taken from the front, and a tile is queued again
    /// whenever a cheaper cost to it is found.
    /// </summary>
    List<FloodFillNode> _openList;
    /// <summary>
    /// Starting points for the attack and skill fills: the unit's own tile and every empty tile the
    /// move fill reaches. Each is added once, with the move cost of its first visit.
    /// </summary>
    List<MoveTile> _attackSeedList;
    List<FloodFillAttackNode> _attackOpenList;
    List<FloodFillAttackNode> _skillOpenList;

    // 0 - 4 bit: move flags
    public const uint FLAG_MOVE_DIAGONAL   = 0x01;
    /// <summary>
    /// Makes FloodFillResetMove use _airCosts instead of _groundCosts.
    /// </summary>
    public const uint FLAG_AIR_UNIT        = 0x02;
    /// <summary>
    /// Lets the attack and skill fills also expand to the four diagonal neighbours.
    /// </summary>
    public const uint FLAG_ATTACK_DIAGONAL = 0x04;
    /// <summary>
    /// Makes every move step cost a flat 10 instead of the tile's own cost. In FloodFill it also
    /// keeps a reached tile out of the move results when half its own cost exceeds the move range.
    /// </summary>
    public const uint FLAG_JUMP_BLOCKING   = 0x08;
    public enum MoveFlags : uint
    {
        DIAGONAL      = FLAG_MOVE_DIAGONAL,
        FLY           = FLAG_AIR_UNIT,
        JUMP_BLOCKING = FLAG_JUMP_BLOCKING
    }

    // Player numbers as GetSpawnPoints takes them
    public static class TeamColor
    {
        public const int PLAYER1 = 1;
    }

    /// <summary>
    /// Tile queued by the move fill, with the total move cost of reaching it.
    /// </summary>
    struct FloodFillNode
    {
        public int x;
        public int y;
        public int cost;
        public FloodFillNode(int x_, int y_, int cost_)
        {
                x = x_; y = y_; cost = cost_;
        }
    }

    /// <summary>
    /// Tile queued by the attack or skill fill. posX, posY is the tile the unit fires from, cost is
    /// the range spent from there, and movementCost is the move cost of reaching posX, posY.
    /// </summary>
    struct FloodFillAttackNode
    {
        public int x;
        public int y;
        public int posX;
        public int posY;
        public int cost;
        public int movementCost;
        public FloodFillAttackNode(int x_, int y_, int posX_, int posY_, int cost_, int movementCost_)
        {
                x = x_; y = y_; posX = posX_; posY = posY_; cost = cost_; movementCost = movementCost_;
        }
    }

    /// <summary>
    /// Parent link used to rebuild a path. A tile that is its own parent marks the start of the
    /// path.
    /// </summary>
    struct FloodFillPath
    {
        public int parentX;
        public int parentY;
        public FloodFillPath(int parentX_, int parentY_)
        {
                parentX = parentX_; parentY = parentY_;
        }
    }

    /// <summary>
    /// Limits and rules for the running fill. Set fills it once per fill.
    /// </summary>
    struct FloodFillInfo
    {
        public int MaxMoveCost;
        public int MaxAttackCost;
        public int MaxSkillCost;
        public bool MoveDiagonal;
        public bool AttackDiagonal;
        public bool JumpBlocking;
        public int Player;
        public bool UpdateAttackList;

        /// <summary>
        /// Decodes the flag bits. FLAG_AIR_UNIT is not kept here because FloodFillResetMove reads
        /// it directly to pick the cost table.
        /// </summary>
        public void Set(int maxMoveCost, int maxAttackCost, int maxSkillCost, uint flags, int player, bool updateAttackList)
        {
                MaxMoveCost = maxMoveCost;
                MaxAttackCost = maxAttackCost;
                MaxSkillCost = maxSkillCost;
                MoveDiagonal = (flags & FLAG_MOVE_DIAGONAL) != 0;
                AttackDiagonal = (flags & FLAG_ATTACK_DIAGONAL) != 0;
                JumpBlocking = (flags & FLAG_JUMP_BLOCKING) != 0;
                Player = player;
                UpdateAttackList = updateAttackList;
        }
    }

    FloodFillInfo _floodFillInfo;

    // Selection
    enum SelectionState
    {
        /// <summary>
        /// No unit is selected, and a tap selects the unit under it.
        /// </summary>
        NoSelection,
        /// <summary>
        /// A unit is selected, and the next tap picks a move, attack or skill target.
        /// </summary>
        SelectTarget,
        /// <summary>
        /// A unit type to summon has been chosen, and taps pick a spawn tile.
        /// </summary>
        SelectSpawnPoint
    }

    // Selection info
    struct Selection
    {
        /// <summary>
        /// Pending action in two-tap mode: the first tap stores it here and shows a walk marker,
        /// and the second tap carries it out. It is held in the _selectionInfo field, so calls on
        /// that field change the field itself rather than a copy.
        /// </summary>
        public bool valid;
        enum SelType
        {
            Move,
            Attack,
            Skill
        }
        SelType type;
        /// <summary>
        /// Tile the unit will stand on before it acts.
        /// </summary>
        public int x;
        public int y;
        public Unit target;
        /// <summary>
        /// Tile the skill is aimed at, or -1 for moves and attacks.
        /// </summary>
        public int skillX;
        public int skillY;
        public bool IsMove()
        { return type == SelType.Move; }
        public bool IsAttack()
        { return type == SelType.Attack; }
        public bool IsSkill()
        { return type == SelType.Skill; }
        public void SetMove(int x_, int y_)
        {
                Set(x_, y_, SelType.Move, null, -1, -1, 1.0f, 1.0f, 1.0f);
        }
        public void SetAttack(int x_, int y_, Unit target_)
        {
                Set(x_, y_, SelType.Attack, target_, -1, -1, 1.0f, 1.0f, 1.0f);
        }
        public void SetSkill(int x_, int y_, int skillX_, int skillY_)
        {
                Set(x_, y_, SelType.Skill, null, skillX_, skillY_, 1.0f, 1.0f, 1.0f);
        }
        /// <summary>
        /// Every setter shows the walk marker at the stand tile in white, since r, g and b are all
        /// passed as 1.
        /// </summary>
        void Set(int x_, int y_, SelType type_, Unit target_, int skillX_, int skillY_, float r, float g, float b)
        {
                valid = true;
                x = x_;
                y = y_;
                type = type_;
                target = target_;
                skillX = skillX_;
                skillY = skillY_;
                ScreenManager.Instance.HUDScreen.DisplayWalk(x, y, r, g, b);
        }
        /// <summary>
        /// Clearing also hides the walk marker, which keeps the HUD in step with valid.
        /// </summary>
        public void Clear()
        {
                valid = false;
                ScreenManager.Instance.HUDScreen.ClearWalk();
        }
    }

    /// <summary>
    /// Board occupancy indexed by GetOffset: one unit reference per tile, or null when the tile is
    /// empty.
    /// </summary>
    Unit[] _unitsPositions;
    /// <summary>
    /// All live units of every side, including those whose prefab is still on its way.
    /// Combat_CheckForDeath removes dead units from this list.
    /// </summary>
    List<Unit> _units;
    /// <summary>
    /// Units whose prefab spawn has been requested but not yet delivered. Loading waits until this
    /// list is empty.
    /// </summary>
    List<Unit> _unitsSpawning;
    /// <summary>
    /// The player's avatar unit, created by SpawnPlayer. Victory and defeat are checked only while
    /// it is set.
    /// </summary>
    Unit _player;

    /// <summary>
    /// Set by the constructor. The static accessors read through it, so using them before any board
    /// exists throws a null reference error.
    /// </summary>
    static BoardLogic                 _instance;
    public static BoardLogic          Instance         => _instance;
    public static JObject             TeamDoc          => _instance._teamDoc;
    public static JObject             AITuning         => _instance._aiTuning;
    public static JObject             UnitsTuning      => _instance._unitsTuning;
    public static JObject             CampaignTuning   => _instance._campaignTuning;
    public static JObject             MissionsTuning   => _instance._missionsTuning;
    public static JObject             LevelsTuning     => _instance._levelsTuning;
    public static JObject             SkillTreeTuning  => _instance._skillTreeTuning;
    public static JObject             EquipmentTuning  => _instance._equipmentTuning;
    public static JObject             CratesTuning     => _instance._cratesTuning;
    public static JObject             PassiveTuning    => _instance._passiveTuning;
    public static JObject             DialogueTuning   => _instance._dialogueTuning;
    public static JObject             ChallengesTuning => _instance._challengesTuning;


    /// <summary>
    /// Index of the next AI action in _aiMoves. It is set to -1 when a match ends.
    /// </summary>
    int _aiCurrentMove;
    AI  _ai;

    bool _godMode;

    /// <summary>
    /// Current input mode, which decides how OnTileClicked handles a tap.
    /// </summary>
    SelectionState _selectionState;
    Unit _selectedUnit;
    /// <summary>
    /// True while a drag that started on a selectable unit of the side to move is under way.
    /// OnSelectedUnitCommand then uses the drag history to pick move and firing tiles.
    /// </summary>
    bool _draggingSelectedUnit;
    /// <summary>
    /// Last tile OnDrag saw, or (-1, -1) when there is none, so that the preview is rebuilt only
    /// when a new tile is entered.
    /// </summary>
    Tile _draggingLastTile;
    bool _inSkillMode;
    /// <summary>
    /// Unit id chosen for summoning, or null.
    /// </summary>
    string _unitToSpawn;
    /// <summary>
    /// True selects two-tap input (OnSelectedUnitConfirm) and false selects one-tap input
    /// (OnSelectedUnitCommand). ToggleOneTap switches it.
    /// </summary>
    bool _selectionConfirmation;
    /// <summary>
    /// When true in one-tap mode, the highlights also mark the tile each attack or skill would be
    /// made from.
    /// </summary>
    bool _selectionPrediction;
    Selection _selectionInfo;

    /// <summary>
    /// Set by Load and cleared by Update once loading has finished. While it is set, Update does
    /// nothing else.
    /// </summary>
    LogicInterface.LoadCompleted _loadCompletedCallback;
    float _loadingStartedTime;

    /// <summary>
    /// True from LoadMission until the environment callback runs PopulateMission.
    /// </summary>
    bool _missionLoadPending;
    /// <summary>
    /// False while loading and after Unload. AI steps, drags and replay steps do nothing while it
    /// is false.
    /// </summary>
    bool _inGameplay;
    /// <summary>
    /// Set by any move, attack or skill that is performed, and cleared at each turn start. While it
    /// is set, HaveActionsLeft returns false unless a summon is still possible.
    /// </summary>
    bool _anyUnitsMoved;
    bool _matchEnded;
    /// <summary>
    /// Counts starts of the player's turn after loading. The turn-count victory compares against
    /// it.
    /// </summary>
    int _turnsElapsed;

    /// <summary>
    /// The mission's "dialogue_ai_spawn" value, returned by GetWaitForAIToSpawn.
    /// </summary>
    float _waiting_for_ai_spawn;

    delegate void OnMissionLoaded();

    public int Width
    {
        get { return _width; }
    }

    public int Height
    {
        get { return _height; }
    }
    /// <summary>
    /// Builds the board. It sets _instance first so the static accessors work from then on, loads
    /// the tunings and the team document, and sizes every per-tile array by GetBoardSize.
    /// </summary>
    public BoardLogic()
    {
        _instance = this;
        Unit.Init();
        FloodFillCreate();
        LoadJSON();
        int boardSize = GetBoardSize();
        _groundCosts  = new int[boardSize];
        _airCosts     = new int[boardSize];
        _attackCosts  = new int[boardSize];
        _tileEffects  = new JObject[boardSize];
        _tileObjects  = new object[boardSize];
        _unitsPositions = new Unit[boardSize];
        _units        = new List<Unit>(boardSize);
        _unitsSpawning= new List<Unit>(boardSize);
        _unitSpawnPoints = new List<Tile>(boardSize);
        _aiSpawnTiles = new List<Tile>(boardSize);
        _startSpawnPoints = new List<Tile>(boardSize);
        _globalModifiers[0] = new List<IModifier>(8); // Player
        _globalModifiers[1] = new List<IModifier>(8); // AI
        _dangerZone   = new List<Tile>(boardSize);
        _dangerZoneIsland = new List<Tile>(boardSize);
        _ai           = new AI();
        Analytics.OnDocsLoaded();
    }

    /// <summary>
    /// Advances the board each frame in a fixed order: loading, delayed spawns, the AI's automatic
    /// end of turn, the pending replay action, and then the end-of-match checks.
    /// </summary>
    public void Update(float dt)
    {
        if (_loadCompletedCallback != null) // loading
        {
                // Loading finishes only after PopulateMission has run and every prefab has
                // arrived. _inGameplay is set as soon as the board is populated, even while
                // prefabs are still arriving.
                if(_missionLoadPending == false)
                {
                    float time = UnityInterface.GetRealTime() - _loadingStartedTime;

                    // The callback is dropped after it runs, so the next frame leaves the loading
                    // branch.
                    if(_unitsSpawning.Count == 0)
                    {
                        UnityInterface.Log("Loaded in " + time + " seconds");
                        _loadCompletedCallback();
                        _loadCompletedCallback = null;
                    }
                    _inGameplay = true;
                }
                return;
        }

        //Update the delayed units
        if(!ScreenManager.Instance.DialogueScreen.IsVisible())
        {
                // Countdowns pause while a dialogue is shown. The index advances only when nothing
                // is removed, so the element that slides into slot i is not skipped.
                for(int i = 0; i < _delayedUnits.Count; )
                {
                        // For example, 0.3 seconds left and a 0.5 second frame give -0.2, so the
                        // unit spawns now.
                        float timeReduced = _delayedUnits[i].timeToSpawn - dt;

                        if (timeReduced <= 0)
                        {
                                ScreenManager.Audio.gameplaySFX.hudSFX.hudSummon.Play();
                                UnityInterface.AddSpawnFX(_delayedUnits[i].unit.GetX(), _delayedUnits[i].unit.GetY());
                                SpawnUnitPrefab(_delayedUnits[i].unit);
                                _delayedUnits.RemoveAt(i);
                        }
                        else
                        {
                                _delayedUnits[i] = new DelayedUnit(timeReduced, _delayedUnits[i].unit);
                                ++i;
                        }
                    }
        }
        
        

        // An AI turn with nothing queued ends through the HUD's end-turn button. This also covers
        // the frame after AI_NextMove clears the finished queue. It is skipped while replaying,
        // where the recorded endturn entries end the turns.
        if (_replaying < 0 && IsAITurn() && _aiMoves.Count == 0)
        {
                ScreenManager.Instance.HUDScreen.OnEndTurnButton();
        }
        


        if (_replayMove != null)
        {
                // The pending replay action runs once its delay reaches zero and is then dropped.
                _replayMove.delay -= dt;

                if (_replayMove.delay <= 0f)
                {
                        _replayMove.op();
                        
                        _replayMove = null;
                }
        }

        // The flag is cleared before the call, so Replay_NextMove can set it again to continue on
        // a later frame.
        if (_replayMovePending)
        {
                _replayMovePending = false;
                Replay_NextMove();
        }

        // The checks run in this order and stop at the first match. A defeat found in the same
        // frame as a victory therefore wins out, and the match counts as lost.
        if (!_matchEnded && _player != null)
        {
                var won = true;

                if (DefeatCondition_TargetDies())
                {
                    _matchEnded = true;
                    won = false;
                }
                else if (VictoryCondition_EnemiesDead())
                {
                    _matchEnded = true;
                }
                else if (VictoryCondition_HoldPoint())
                {
                    _matchEnded = true;
                }
                else if (VictoryCondition_KillEnemyTarget())
                {
                    _matchEnded = true;
                }
                else if(VictoryCondition_TurnsElapsed())
                {
                    _matchEnded = true;
                }
                else if(VictoryCondition_InstantVictoryPosition())
                {
                    _matchEnded = true;
                }
                else if (VictoryCondition_DebugWin())
                {
                    _matchEnded = true;
                }

                // Ending the match clears the queued AI actions and sets _aiCurrentMove to -1, and
                // AI_NextMove returns early once the match has ended, so no further AI action
                // starts. The HUD result is raised only outside replay.
                if (_matchEnded)
                {
                        _aiMoves.Clear();
                        _aiCurrentMove = -1;
                        _replayUnit = null;
                        SelectUnit(null, false, false);
                        if (_replaying < 0)
                        {
                                ScreenManager.Instance.HUDScreen.EventMissionCompleted(won);
                        }
                }
        }
    }

    /// <summary>
    /// Returns all per-mission state to its starting values before a new mission is built: turn,
    /// spawn, victory and selection state are reset, the board arrays are cleared and every tracked
    /// scene object is destroyed. Tunings, the team document, the danger-zone line pool and _replay
    /// are kept, and _replay must be kept because Load reads the mission from it after Reset during
    /// playback.
    /// </summary>
    void Reset()
    {
        _aiMoves.Clear();
        _aiSpawns.Clear();
        _aiCurrentMove = 0;
        _ai.Reset();
        _delayedUnits.Clear();
        _waiting_for_ai_spawn = 0;
        _dangerZone.Clear();
        _dangerZoneDirty = true;
        _dangerZoneVisible = false;
        _dangerZoneIslands = 0;
        _replayMovePending = false;
        _playerSpawnedUnits.Clear();

        _unitsSpawning.Clear();
        _unitToSpawn = null;

        _draggingSelectedUnit = false;
        _dragHistory.Clear();
    // (-1, -1) matches no tile, so the next OnDrag always rebuilds its preview.
    _draggingLastTile = new Tile(-1, -1);

        _unitsHurt.Clear();

        _currentTurn = 1;
        _initialTurn = true;
        _matchEnded = false;
        _anyUnitsMoved = false;

        System.Array.Clear(_groundCosts, 0, _groundCosts.Length);
        System.Array.Clear(_airCosts, 0, _airCosts.Length);
        System.Array.Clear(_attackCosts, 0, _attackCosts.Length);
        System.Array.Clear(_tileEffects, 0, _tileEffects.Length);
        _player = null;
        _missionId = "";
        _unitSpawnPoints.Clear();
        _aiSpawnTiles.Clear();
        _startSpawnPoints.Clear();
        _aiSpawnList = null;
        _playerSpawnPoint = new Tile(0, 0);
        _turnsToVictory = -1;
        _enemyTargets.Clear();
        _friendlyTargets.Clear();
        // Setting turns to 0 turns both position conditions off until the mission or a treasure
        // tile sets them again.
        _victoryPosition.turns = 0;
        _instantVictoryPosition.turns = 0;
        _instantVictoryPositionAchieved = false;
        _turnsOnVictoryPosition = 0;
        _victoryConditionText = null;
        _debugWin = false;
        _selectionInfo.Clear();

        System.Array.Clear(_unitsPositions, 0, _unitsPositions.Length);
        _units.Clear();
        ClearUnityObjects();
        _inSkillMode = false;
    }

    /// <summary>
    /// Loads every tuning file and then the team document. Lookups throughout the class index these
    /// documents by keys such as "Tiles", "Maps", "Missions" and "Units".
    /// </summary>
    public void LoadJSON()
    {
        _tilesTuning = Utils.LoadTuning("tiles.json");
        _mapsTuning = Utils.LoadTuning("maps.json");
        _unitsTuning = Utils.LoadTuning("units.json");
        _missionsTuning = Utils.LoadTuning("missions.json");
        _campaignTuning = Utils.LoadTuning("campaign.json");
        _energyTuning = Utils.LoadTuning("energy.json");
        _levelsTuning = Utils.LoadTuning("levels.json");
        _aiTuning = Utils.LoadTuning("ai.json");
        _skillTreeTuning = Utils.LoadTuning("skilltree.json");
        _equipmentTuning = Utils.LoadTuning("equipment.json");
        _cratesTuning = Utils.LoadTuning("crates.json");
        _passiveTuning = Utils.LoadTuning("passive.json");
        _dialogueTuning = Utils.LoadTuning("dialogue.json");
        _challengesTuning = Utils.LoadTuning("challenges.json");

        LoadOrCreateTeamDoc();
    }

    /// <summary>
    /// With the default 5 by 7 board this is 35.
    /// </summary>
    public int GetBoardSize()
    {
        return _width * _height;
    }

    /// <summary>
    /// Fills one tile's costs and effects from row tile of the tile tuning and requests its scene
    /// object. tileModel picks the prefab: '?' takes a random entry, and any other character is an
    /// index counted from 'a', so 'c' picks entry 2. An empty prefab name leaves the tile without
    /// an object, but OnTileSpawned still replaces any earlier one.
    /// </summary>
    public void SetTile(int x, int y, int tile, char tileModel)
    {
        int offset = GetOffset(x, y);
        JObject tileRow = _tilesTuning["Tiles"][tile] as JObject;
        _groundCosts[offset] = (int)tileRow["cost"];
        _airCosts[offset] = (int)tileRow["aircost"];
        _attackCosts[offset] = (int)tileRow["attack"];
        JObject effects = tileRow["effects"] as JObject;
        _tileEffects[offset] = effects;
        JArray prefabOptions = (JArray)tileRow["prefab"];
        int prefabIndex = tileModel == '?' ? Utils.Rand(0, prefabOptions.Count) : tileModel - 'a';
        string prefab = (string)prefabOptions[prefabIndex];

        if (prefab == "")
        {
                OnTileSpawned(offset, null);
        }
        else
        {
                UnityInterface.SpawnPrefab(prefab, x, y, 0.0f, 0.0f, (obj) =>
                {
                    OnTileSpawned(offset, obj);
                });
        }

        // A treasure tile becomes the instant-victory tile. turns = 1 only switches the condition
        // on, and a later treasure tile overwrites an earlier one.
        if (Utils.JSONGet(tileRow, "treasure", false) == true)
        {
                _instantVictoryPosition.x = x;
                _instantVictoryPosition.y = y;
                _instantVictoryPosition.turns = 1;
        }
    }

    /// <summary>
    /// Reads the map as three characters per tile: Utils.BCD2Num turns the first two into the tile
    /// row, and the third is the model letter. The loops run with x outer and y inner, in the same
    /// column order as GetOffset, so tile (1, 2) on a 5 by 7 board starts at character (1 * 7 + 2)
    /// * 3 = 27.
    /// </summary>
    void LoadMap(string mapName)
    {
        var mapString = (string)_mapsTuning["Maps"][mapName];
        Utils.Assert(mapString.Length == _width * _height * 3);
        int tileStringIndex = 0;
        for (int i = 0; i < _width; i++)
        {
                for (int j = 0; j < _height; j++)
                {
                        int tile = Utils.BCD2Num(mapString, tileStringIndex);
                        char tileModel = mapString[tileStringIndex + 2];
                        SetTile(i, j, tile, tileModel);
                        tileStringIndex += 3;
                }
        }
    }

    /// <summary>
    /// Keeps one object per tile. The old object is untracked and destroyed, and then the new one,
    /// which may be null, is stored and tracked for ClearUnityObjects.
    /// </summary>
    void OnTileSpawned(int offset, System.Object obj)
    {
        System.Object prevObj = _tileObjects[offset];
        if (prevObj != null)
        {
                _unityObjects.Remove(prevObj);
                UnityInterface.DestroyObject(prevObj);
        }
        _tileObjects[offset] = obj;
        if (obj != null)
        {
                _unityObjects.Add(obj);
        }
    }

    /// <summary>
    /// Destroys every tracked tile and unit object and clears the per-tile references.
    /// </summary>
    void ClearUnityObjects()
    {
        for (int i = 0; i < _unityObjects.Count; i++)
        {
                UnityInterface.DestroyObject(_unityObjects[i]);
        }
        _unityObjects.Clear();
        System.Array.Clear(_tileObjects, 0, _tileObjects.Length);
    }

    /// <summary>
    /// Marks the load as pending and loads the mission's scene asynchronously, with PopulateMission
    /// building the board once the scene is ready. The mission start time is taken when loading is
    /// requested, not when it finishes.
    /// </summary>
    void LoadMission(JObject mission, OnMissionLoaded onMissionLoaded)
    {
        _missionLoadPending = true;
        UnityInterface.LoadEnvironment((string)mission["scene"], ()=>PopulateMission(mission, onMissionLoaded));
        _timeInMission = ServerTime.Get();
    }

    /// <summary>
    /// Builds the board for a loaded mission: the map, the units, the spawn rules and the victory
    /// settings, plus, when recording, a fresh replay with a new random seed. Clearing
    /// _missionLoadPending first is what lets Update finish loading once all prefabs are in.
    /// </summary>
    void PopulateMission(JObject mission, OnMissionLoaded onMissionLoaded)
    {
        _missionLoadPending = false;
        // Begin a replay
        if (_replaying < 0)
        {
                // Recording starts a new replay that holds the mission itself, so playback can
                // rebuild the board without the mission tuning.
                _replay = new JObject
                ();
                _replay["moves"] = new JArray();
                _replay["mission"] = mission;

                // will set the seed later
        }


        LoadMap((string)mission["map"]);

        var jUnits = (JArray)mission["units"];
        for (int i = 0; i < jUnits.Count; i++)
        {
                var unitRow = (JObject)jUnits[i];

                var unitType = (string)unitRow["id"];
                int unitX = (int)unitRow["x"];
                int unitY = (int)unitRow["y"];
                int level = (int)unitRow["level"];
                // Missing fields default to player 2, no affinity and no delay. A "delayed" value
                // above 0 puts the unit on the board now but spawns its prefab later.
                int unitPlayer = Utils.JSONGet(unitRow, "player", 2);
                var ai = unitRow["ai"] as JArray;
                string affinity = Utils.JSONGet(unitRow, "affinity", "");
                float delayed = Utils.JSONGet(unitRow, "delayed", 0.0f);
                var unit = SpawnUnitInternalAsync(unitType, unitX, unitY, unitPlayer, level, ai, affinity, delayed);
                // Target units of player 1 go to the friendly list, whose deaths lose the match.
                // Targets of any other player go to the enemy list.
                if (Utils.JSONGet(unitRow, "target", false) == true)
                {
                        if (unitPlayer == 1)
                        {
                                _friendlyTargets.Add(unit);
                        }
                        else
                        {
                                _enemyTargets.Add(unit);
                        }
                }
        }


        // Player 2 takes the player's per-turn amount when "spawns_ai" is absent, but starts with
        // 0 points when "initialSpawns_ai" is absent.
        _spawnPointsPerTurn[0] = (int)mission["spawns"];
        _spawnPointsPerTurn[1] = Utils.JSONGet(mission, "spawns_ai", _spawnPointsPerTurn[0]);

        _spawnPoints[0] = (int)mission["initialSpawns"];
        _spawnPoints[1] = Utils.JSONGet(mission, "initialSpawns_ai", 0);

        _initialSpawnPoints[0] = _spawnPoints[0];
        _initialSpawnPoints[1] = _spawnPoints[1];
        _aiSpawnList = mission["spawn_ai_list"] as JObject;
        _waiting_for_ai_spawn = Utils.JSONGet(mission, "dialogue_ai_spawn", 0f);

        {
                // Positions are strings from which Utils.BCD2Num reads x at character 0 and y at
                // character 2.
                var pSpawn = (string)mission["playerSpawn"];
                _playerSpawnPoint = new Tile(Utils.BCD2Num(pSpawn, 0), Utils.BCD2Num(pSpawn, 2));
                SpawnPlayer(_playerSpawnPoint.x, _playerSpawnPoint.y);
        }

        {
                var aSpawn = (JArray)mission["unitSpawn"];
                _unitSpawnPoints.Clear();
                // A missing "unitSpawn" array leaves the list empty, so SpawnUnit refuses every
                // player summon after the placement phase.
                if (aSpawn != null)
                {
                        for (int j = 0; j < aSpawn.Count; j++)
                        {
                                var pSpawn = (string)aSpawn[j];
                                _unitSpawnPoints.Add(new Tile(Utils.BCD2Num(pSpawn, 0), Utils.BCD2Num(pSpawn, 2)));
                        }
                }
        }

        {
                var aSpawn = (JArray)mission["aiSpawn"];
                _aiSpawnTiles.Clear();
                if (aSpawn != null)
                {
                        for (int j = 0; j < aSpawn.Count; j++)
                        {
                                var pSpawn = (string)aSpawn[j];
                                _aiSpawnTiles.Add(new Tile(Utils.BCD2Num(pSpawn, 0), Utils.BCD2Num(pSpawn, 2)));
                        }
                }
        }

        var spawns = (JArray)mission["startSpawn"];
        _startSpawnPoints.Clear();
        if (spawns != null)
        {
                for (int i = 0; i < spawns.Count; i++)
                {
                        var pSpawn = (string)spawns[i];
                        _startSpawnPoints.Add(new Tile(Utils.BCD2Num(pSpawn, 0), Utils.BCD2Num(pSpawn, 2)));
                }
        }

        // Only the "turns_elapsed" and "hold_pos" entries are read here, and this switch ignores
        // any other id.
        var victories = mission["victory"] as JArray;
        if (victories != null)
        {
                for (int i = 0; i < victories.Count; i++)
                {
                        switch ((string)victories[i]["id"])
                        {
                        case "turns_elapsed":
                                _turnsToVictory = (int)victories[i]["turns"];
                                break;
                        case "hold_pos":
                                _victoryPosition.x = (int)victories[i]["x"];
                                _victoryPosition.y = (int)victories[i]["y"];
                                _victoryPosition.turns = (int)victories[i]["turns"];
                                break;
                        }
                }
        }

        if (mission["victory_text"] != null)
        {
                _victoryConditionText = (string)mission["victory_text"];
        }


        // The seed is chosen and stored after the board is built. The replay is saved at once, so
        // a file exists even before the first action.
        if (_replaying < 0)
        {
                // Save the replay
                int seed = Utils.GetRandomSeed();
                Utils.InitRandLogic(seed);
                _replay["seed"] = seed;
                Utils.SaveJSONDoc(_replay, "replay.json");
        }

        // Called last, once the map and all units are in place.
        _ai.CacheHighValuePositions();

        // Done
        if (onMissionLoaded != null) onMissionLoaded();
    }

    /// <summary>
    /// Summons a unit through the game rules. The tile must be in the list for the current phase
    /// (AI tiles on player 2's turn, start tiles during placement, summon tiles otherwise), the
    /// unit type must be able to stand there, and the side whose turn it is, not the player
    /// argument, must afford the type's "spawn" cost. Any failure returns null without spending
    /// points; success spends them, plays feedback when a UI exists and records a "spawn" replay
    /// entry.
    /// </summary>
    public Unit SpawnUnit(string unitType, int x, int y, int player, int level, JArray aiRoles)
    {
        if (IsCurrentPlayer(2) == true)
        {
                if (_aiSpawnTiles.Exists(t => t.x == x && t.y == y) == false)
                {
                        return null;
                }
        }
        else if (_initialTurn == true)
        {
                if (_startSpawnPoints.Exists(t => t.x == x && t.y == y) == false)
                {
                        return null;
                }
        }
        else
        {
                if (_unitSpawnPoints.Exists(t => t.x == x && t.y == y) == false)
                {
                        return null;
                }
        }

        if (CanStandOnTile(unitType, x, y) == false)
        {
                return null;
        }

        // For example, a type costing 2 with 3 points available leaves 1 point, while with only 1
        // point the call returns null.
        int spawnPointsNeeded = (int)_unitsTuning["Units"][unitType]["spawn"];
        if (spawnPointsNeeded <= GetSpawnPoints(GetCurrentPlayer()))
        {
                SpendSpawnPoints(GetCurrentPlayer(), spawnPointsNeeded);
                // The null check lets this run without the UI.
                if (ScreenManager.Instance != null)
                {
                        ScreenManager.Instance.HUDScreen.EventUnitSpawned();
                        ScreenManager.Audio.gameplaySFX.hudSFX.hudSummon.Play();
                        UnityInterface.AddSpawnFX(x, y);
                }
                Unit unit = SpawnUnitInternalAsync(unitType, x, y, player, level, aiRoles, null, 0.0f);
                Replay_SpawnUnit(unit);
                return unit;
        }
        return null;
    }

    /// <summary>
    /// Creates a unit and puts it on the board and in _units at once, without spawn rules or costs,
    /// then marks all flood fills dirty because occupancy changed. Callers must pass a free tile,
    /// since the tile entry is simply assigned. The prefab is requested now, or, when delayed is
    /// above 0, after that many seconds of Update time outside dialogues.
    /// </summary>
    public Unit SpawnUnitInternalAsync(string unitType, int x, int y, int player, int level, JArray aiRoles, string posAffinity = null, float delayed = 0.0f)
    {
        Unit unit = new Unit(GetUnitTuning(unitType), unitType, x, y, level, player, aiRoles, posAffinity);
        _unitsPositions[GetOffset(x, y)] = unit;
        _units.Add(unit);
        DirtyUnits();

        if (delayed > 0)
        {
            _delayedUnits.Add(new DelayedUnit(delayed, unit));
        }
        else
        {
            SpawnUnitPrefab(unit);
        }

        return unit;
    }

    public JObject GetUnitTuning(string unitType)
    {
        return _unitsTuning["Units"][unitType] as JObject;
    }

    /// <summary>
    /// Replaces the unit's scene object: any existing object is destroyed, the unit is added to
    /// _unitsSpawning and the new prefab is requested. A player unit using the "avatar_rigged"
    /// prefab gets the avatar callback, which dresses it before the common handling. Player 1 units
    /// get a rotation argument of -90 and all others 90.
    /// </summary>
    public void SpawnUnitPrefab(Unit unit)
    {
        DestroyUnitPrefab(unit);
        string prefab = unit.GetPrefab();
        _unitsSpawning.Add(unit);
        UnityInterface.OnSpawned cb = (obj) => OnUnitSpawned(unit, obj);
        if (unit.IsPlayer() == true && prefab == "avatar_rigged")
        {
                cb = (obj) => OnPlayerUnitSpawned(unit, obj);
        }

        UnityInterface.SpawnPrefab(prefab, unit.GetX(), unit.GetY(),
                                   0.0f, unit.GetPlayer() == 1 ? -90 : 90, cb);
    }

    /// <summary>
    /// When an object is present, it is destroyed and untracked. When there is none, the unit is
    /// taken out of _unitsSpawning, so a prefab still on its way is destroyed by OnUnitSpawned
    /// instead of being attached.
    /// </summary>
    public void DestroyUnitPrefab(Unit unit)
    {
        object existingObject = unit.GameObject;
        if (existingObject != null)
        {
                UnityInterface.DestroyObject(existingObject);
                _unityObjects.Remove(existingObject);
        }
        else
        {
                _unitsSpawning.Remove(unit);
        }
    }

    /// <summary>
    /// Attaches the object only while the unit is still pending. A unit removed from the list in
    /// the meantime, by DestroyUnitPrefab or by Reset, has its late object destroyed. Each attach
    /// also brings loading closer to finishing, since loading waits for the list to empty.
    /// </summary>
    void OnUnitSpawned(Unit unit, System.Object obj)
    {
        if (_unitsSpawning.Remove(unit) == true)
        {
                UnityInterface.SetLayerRecursive(obj, 10);
                _unityObjects.Add(obj);
                unit.SetGameObject(obj);
                unit.CheckAllMovesDone();
        }
        else
        {
                UnityInterface.DestroyObject(obj);
        }
    }

    /// <summary>
    /// Column-major offset x * _height + y, so (2, 3) on a 5 by 7 board gives 17. Coordinates off
    /// the board trip the assertion.
    /// </summary>
    public int GetOffset(int x, int y)
    {
        Utils.Assert(IsValid(x, y));
        return x * _height + y;
    }
    /// <summary>
    /// Casting to uint turns a negative coordinate into a huge value, so one comparison per axis
    /// rejects both values below 0 and values that are too large.
    /// </summary>
    public bool IsValid(int x, int y)
    {
        // x and y >= 0
        return (uint)x < _width && (uint)y < _height;
    }

    /// <summary>
    /// A unit type can stand on a tile when it flies, or when half the tile's ground cost, rounded
    /// down, is within its move range. For example, cost 5 gives 2 and is allowed for move 2, while
    /// cost 6 gives 3 and is refused. An unknown type returns false.
    /// </summary>
    public bool CanStandOnTile(string unitType, int x, int y)
    {
        var unitConfig = GetUnitTuning(unitType);
        if (unitConfig == null) return false;

        if (Utils.JSONGet(unitConfig, "fly", false))
            return true;

        var move = (int)unitConfig["move"];

        return GetGroundCost(x, y) / 2 <= move;
    }

    /// <summary>
    /// Same rule for a placed unit, using its current move range.
    /// </summary>
    public bool CanStandOnTile(Unit unit, int x, int y)
    {
        if (unit.CanFly()) return true;

        var move = unit.GetMoveRange();

        return GetGroundCost(x, y) / 2 <= move;
    }

    /// <summary>
    /// Same rule for a tile row index instead of a board position, reading the cost from the tile
    /// tuning.
    /// </summary>
    public bool CanStandOnTile(Unit unit, int tile)
    {
        if (unit.CanFly()) return true;

        var move = unit.GetMoveRange();

        int cost = (int)(_tilesTuning["Tiles"][tile] as JObject)["cost"];

        return cost / 2 <= move;
    }

    public int GetGroundCost(int x, int y)
    {
        int offset = GetOffset(x, y);
        return _groundCosts[offset];
    }

    /// <summary>
    /// Returns null for an empty tile. GetOffset asserts that x, y is on the board.
    /// </summary>
    public Unit GetUnitAtTile(int x, int y)
    {
        return _unitsPositions[GetOffset(x, y)];
    }

    public JObject GetTileEffects(int x, int y)
    {
        return _tileEffects[GetOffset(x, y)];
    }

    bool IsCurrentPlayer(int player)
    {
        return player == _currentTurn;
    }

    /// <summary>
    /// Redraws highlights from the unit's cached MoveTiles, AttackTiles and SkillTiles, so its
    /// flood fill must be current. isPlayer means the unit belongs to the side whose turn it is;
    /// only such units get the occupied-tile colour, the confirmation colours and move predictions.
    /// Skill mode draws skill tiles only and returns early.
    /// </summary>
    void SpawnSelectionHighlights(Unit unit, bool skill)
    {
        UnityInterface.ClearHighlights();

        var isPlayer = IsCurrentPlayer(unit.GetPlayer());
        var unitX = unit.GetX();
        var unitY = unit.GetY();

        // Show highlight attack/skill tiles
        if (skill)
        {
                for (int i = 0; i < unit.SkillTiles.Count; i++)
                {
                        bool skillOk = unit.CanSkill(unit.SkillTiles[i].x, unit.SkillTiles[i].y);

                        var skillCol = isPlayer ? COLOR_SKILL_PLAYER : COLOR_SKILL_ENEMY;
                        if (skillOk)
                        {
                                var highlight = false;

                                // this only applies to the selected unit
                                if (_selectionConfirmation && isPlayer)
                                {
                                        highlight = true;

                                        // Filter Move if needed
                                        if (unit.GetMovesLeft() <= 0)
                                        {
                                                highlight = false;
                                        }
                                        else if (_selectionInfo.valid && unit.SkillTiles[i].Contains(_selectionInfo.x, _selectionInfo.y))
                                        {
                                                highlight = false;
                                        }
                                }

                                if (highlight)
                                        skillCol = isPlayer ? COLOR_SKILL_ACTIVE_PLAYER : COLOR_SKILL_ACTIVE_ENEMY;
                                else
                                        skillCol = isPlayer ? COLOR_SKILL_ACTIVE_PLAYER : COLOR_SKILL_ACTIVE_ENEMY;
                        }

                        // A skill tile on the unit's own tile that cannot be used is drawn white,
                        // like the selected unit's own tile in move mode.
                        if (!skillOk && unit.SkillTiles[i].x == unitX && unit.SkillTiles[i].y == unitY)
                        {
                                UnityInterface.SpawnHighlight(unitX, unitY, 1, 1, 1, 1);
                        }
                        else
                        {
                                UnityInterface.SpawnHighlight(unit.SkillTiles[i].x, unit.SkillTiles[i].y, skillCol.r, skillCol.g, skillCol.b, skillCol.a);
                        }

                        // Predict move
                        if (_selectionPrediction && skillOk && isPlayer && !_selectionConfirmation)
                        {
                                // In one-tap mode with prediction on, a small marker links the
                                // tile FindClosest would fire from to the target. Nothing is drawn
                                // when that tile is the unit's own.
                                MoveTile predictedMove = unit.SkillTiles[i].FindClosest();
                                if (predictedMove.x != unit.GetX() || predictedMove.y != unit.GetY())
                                {
                                        UnityInterface.SpawnSmallHighlight(predictedMove.x, predictedMove.y, unit.SkillTiles[i].x, unit.SkillTiles[i].y, skillCol.r, skillCol.g, skillCol.b, skillCol.a);
                                }
                        }
                }
                return;
        }

        // Show highlight move/attack tiles
        {
                var moveCol = isPlayer ? COLOR_MOVE_PLAYER : COLOR_MOVE_ENEMY;

                for (int i = 0; i < unit.MoveTiles.Count; i++)
                {
                        // The unit's own tile is skipped here and drawn white after the loop.
                        if (unit.MoveTiles[i].x != unitX || unit.MoveTiles[i].y != unitY)
                        {
                                if (isPlayer && GetUnitAtTile(unit.MoveTiles[i].x, unit.MoveTiles[i].y) != null)
                                {
                                UnityInterface.SpawnHighlight(unit.MoveTiles[i].x, unit.MoveTiles[i].y, COLOR_MOVE_OCCUPIED_PLAYER.r, COLOR_MOVE_OCCUPIED_PLAYER.g, COLOR_MOVE_OCCUPIED_PLAYER.b, COLOR_MOVE_OCCUPIED_PLAYER.a);
                        }
                        else
                        {
                                UnityInterface.SpawnHighlight(unit.MoveTiles[i].x, unit.MoveTiles[i].y, moveCol.r, moveCol.g, moveCol.b, moveCol.a);
                        }
                        }
                }

                // Highlight the selected unit in white
                UnityInterface.SpawnHighlight(unitX, unitY, 1, 1, 1, 1);
        }

        for (int i = 0; i < unit.AttackTiles.Count; i++)
        {
                var otherUnit = GetUnitAtTile(unit.AttackTiles[i].x, unit.AttackTiles[i].y);

                var attackCol = isPlayer ? COLOR_ATTACK_PLAYER : COLOR_ATTACK_ENEMY;
                // An attack tile counts as attackable only when it holds a unit of a side other
                // than the one whose turn it is. Empty tiles keep the plain attack colour.
                bool allowedToAttack = otherUnit != null && otherUnit.GetPlayer() != _currentTurn;
                if (allowedToAttack)
                {
                        var highlight = false;

                        // In two-tap mode, highlight stays true only when the unit still has moves
                        // and the pending selection does not already stand on one of this tile's
                        // firing positions. True picks COLOR_ATTACK_POSSIBLE_PLAYER and false
                        // picks COLOR_ATTACK_ACTIVE_PLAYER.
                        if (_selectionConfirmation && isPlayer)
                        {
                                highlight = true;

                                // Filter Move if needed
                                if (unit.GetMovesLeft() <= 0)
                                {
                                        highlight = false;
                                }
                                else if (_selectionInfo.valid && unit.AttackTiles[i].Contains(_selectionInfo.x, _selectionInfo.y))
                                {
                                        highlight = false;
                                }
                        }

                        if (highlight)
                                attackCol = isPlayer ? COLOR_ATTACK_POSSIBLE_PLAYER : COLOR_ATTACK_ACTIVE_ENEMY;
                        else
                                attackCol = isPlayer ? COLOR_ATTACK_ACTIVE_PLAYER : COLOR_ATTACK_ACTIVE_ENEMY;
                }

                UnityInterface.SpawnHighlight(unit.AttackTiles[i].x, unit.AttackTiles[i].y, attackCol.r, attackCol.g, attackCol.b, attackCol.a);

                // Predict move
                if (_selectionPrediction && allowedToAttack && isPlayer && !_selectionConfirmation)
                {
                        MoveTile predictedMove = unit.AttackTiles[i].FindClosest();
                        if (predictedMove.x != unit.GetX() || predictedMove.y != unit.GetY())
                        {
                                UnityInterface.SpawnSmallHighlight(predictedMove.x, predictedMove.y, unit.AttackTiles[i].x, unit.AttackTiles[i].y, attackCol.r, attackCol.g, attackCol.b, attackCol.a);
                        }
                }
        }
    }

    /// <summary>
    /// Marks each summon tile of the current phase, using the blocked colour when the side to move
    /// has fewer than 2 points, the tile is taken, or the chosen unit type cannot stand there.
    /// strong is passed through unchanged.
    /// </summary>
    void SpawnSummonHighlights(bool strong)
    {
        UnityInterface.ClearSummonHighlights();

        // During placement only the start tiles are offered, and afterwards only the summon tiles.
        // These are the same lists SpawnUnit checks for player 1.
        var allowedTiles = _initialTurn ? _startSpawnPoints : _unitSpawnPoints;

        for (int i = 0; i < allowedTiles.Count; i++)
        {
                var col = COLOR_SPAWN_POINT_AVAILABLE;
                var blocked = CanSpawn() == false ||
                              GetUnitAtTile(allowedTiles[i].x, allowedTiles[i].y) != null;
                if (_unitToSpawn != null)
                {
                        blocked = blocked || CanStandOnTile(_unitToSpawn, allowedTiles[i].x, allowedTiles[i].y) == false;
                }

                if (blocked)
                {
                        col = COLOR_SPAWN_POINT_BLOCKED;
                }

                UnityInterface.SpawnSummonHighlight(strong, allowedTiles[i].x, allowedTiles[i].y, col.r, col.g, col.b, col.a);
        }
    }

    /// <summary>
    /// Selects a unit, or none, recomputes its flood fill and redraws the highlights. Nothing
    /// changes when the unit and the skill mode are the same, unless force is set;
    /// Combat_OnOperationDone uses force to refresh the same unit after it acts. Passing null
    /// always cancels any drag, even when nothing else changes.
    /// </summary>
    public void SelectUnit(Unit unit, bool skillMode = false, bool force = false)
    {
        if (unit == null)
        {
                CancelDrag();
        }

        if (_selectedUnit != unit || _inSkillMode != skillMode || force)
        {
                _inSkillMode = skillMode;
                _selectionInfo.Clear();

                _selectedUnit = unit;
                if (unit == null)
                {
                        _selectionState = SelectionState.NoSelection;
                        UnityInterface.ClearHighlights();
                }
                else
                {
                        _selectionState = SelectionState.SelectTarget;

                        unit.FloodFill(false);

                        SpawnSelectionHighlights(unit, _inSkillMode);
                }

                // The HUD is told about every change, deselection included.
                ScreenManager.Instance.HUDScreen.EventRefreshSelectedUnit(_selectedUnit);
        }
    }

    //Skill mode switch
    public bool ToggleSkill()
    {
        // Without a selected unit the mode does not change, and the returned value is the
        // unchanged mode.
        bool skillMode = !_inSkillMode;

        if (_selectedUnit != null)
        {
                SelectUnit(_selectedUnit, skillMode, false);
        }

        return _inSkillMode;
    }

    public bool IsSkillMode()
    {
        return _inSkillMode;
    }

    /// <summary>
    /// Called after any occupancy change. It marks every unit's cached flood fill stale, because
    /// blocking depends on where units stand, and refreshes the danger zone, which is rebuilt only
    /// while it is shown.
    /// </summary>
    void DirtyUnits()
    {
        for (int i = 0; i < _units.Count; i++)
        {
                _units[i].SetFloodFillDirty();
        }
        _dangerZoneDirty = true;
        RefreshDangerZone();
    }

    void OnSelectUnitAt(int x, int y)
    {
        var unit = GetUnitAtTile(x, y);
        SelectUnit(unit, false, false);
    }

    /// <summary>
    /// Summons the chosen unit for player 1 at a free tile, taking its level from the team
    /// document. Tile and cost rules are those of SpawnUnit. Returns false when no type is chosen,
    /// the tile is taken, the type is missing from the team document, or SpawnUnit refuses.
    /// </summary>
    bool SpawnPlayerUnitAt(int x, int y)
    {
        if (GetUnitAtTile(x, y) == null && _unitToSpawn != null)
        {
                // We copy the unit to be spawned
                var teamDocUnit = TeamDoc["units"][_unitToSpawn] as JObject;
                if (teamDocUnit == null)
                {
                        return false;
                }

                var unitPlayer = 1;
                var unitRank = (int)teamDocUnit["level"];

                Unit unit = SpawnUnit(_unitToSpawn, x, y, unitPlayer, unitRank, null);

                if (unit != null)
                {
                        // Only successful summons are listed, under the type id as given.
                        _playerSpawnedUnits.Add(_unitToSpawn);
                }

                return unit != null;
        }
        return false;
    }

    /// <summary>
    /// Starts a player move. When it completes, the callback calls unit.CheckAllMovesDone and then
    /// Combat_OnOperationDone, which processes deaths and redraws the selection. PerformAttack and
    /// PerformSkill follow the same pattern.
    /// </summary>
    void PerformMove(Unit unit, int x, int y)
    {
        _selectionInfo.Clear();
        UnityInterface.ClearHighlights();

        ScreenManager.Instance.HUDScreen.MoveStarted();
        Unit_Move(unit, x, y, 
                  ()=>
                  {
                          unit.CheckAllMovesDone();
                          Combat_OnOperationDone(null);
                  }
        );

        // Set as soon as the action starts, before its animation ends.
        _anyUnitsMoved = true;
    }

    void PerformAttack(Unit unit, Unit target, int posX, int posY)
    {
        _selectionInfo.Clear();
        UnityInterface.ClearHighlights();

        ScreenManager.Instance.HUDScreen.MoveStarted();
        Unit_Attack(unit, target, posX, posY,
                    ()=>
                    {
                            unit.CheckAllMovesDone();
                            Combat_OnOperationDone(target);
                    }
        );

        _anyUnitsMoved = true;
    }

    void PerformSkill(Unit unit, int x, int y, int posX, int posY)
    {
        _selectionInfo.Clear();
        UnityInterface.ClearHighlights();

        // The target is looked up before the skill runs, so the completion callback gets the unit
        // that was on the tile at that time.
        Unit target = GetUnitAtTile(x, y);

        ScreenManager.Instance.HUDScreen.MoveStarted();
        Unit_Skill(unit, x, y, posX, posY,
                   ()=>
                   {
                           unit.CheckAllMovesDone();
                           Combat_OnOperationDone(target);
                   }
        );

        _anyUnitsMoved = true;
    }

    // Replaces prediction mode
    void OnSelectedUnitConfirm(int x, int y)
    {
        // Two-tap input. Without a pending selection, a tap stores the move, attack or skill it
        // would make and redraws the highlights; with one, a tap on the stored tile or target
        // carries it out. A tap that does not confirm clears the pending selection and calls this
        // method again, which then treats the tap as a first tap. Taps go to plain selection when
        // no unit of the side to move is selected.
        if (_selectedUnit == null || !IsCurrentPlayer(_selectedUnit.GetPlayer()))
        {
                OnSelectUnitAt(x, y);
                return;
        }

        if (_selectionInfo.valid)
        {
                if (_selectionState == SelectionState.SelectTarget)
                {
                        if (!_inSkillMode)
                        {
                                if (_selectionInfo.IsAttack())
                                {
                                        Unit targetUnit = GetUnitAtTile(x, y);
                                        if (targetUnit == null)
                                        {
                                                var move = false;

                                                // Tapping the stored firing tile of a pending attack
                                                // only moves the unit there, without attacking.
                                                if (x == _selectionInfo.x && y == _selectionInfo.y)
                                                {
                                                        move = true;
                                                        PerformMove(_selectedUnit, _selectionInfo.x, _selectionInfo.y);
                                                }
                                                
                                                if (!move)
                                                {
                                                        _selectionInfo.Clear();
                                                        OnSelectedUnitConfirm(x, y);
                                                }
                                        }
                                        else
                                        {
                                                if (targetUnit.GetPlayer() == _selectedUnit.GetPlayer())
                                                {
                                                        SelectUnit(targetUnit);
                                                }
                                                else
                                                {
                                                        int foundIndex = _selectedUnit.FindAttackTile(targetUnit);
                                                        if (foundIndex >= 0)
                                                        {
                                                                var move = false;

                                                                // The attack goes ahead only when the stored stand
                                                                // tile is one of the firing positions for this
                                                                // target. A pending selection aimed at a different
                                                                // target falls through to a fresh first tap.
                                                                if (_selectedUnit.AttackTiles[foundIndex].Contains(_selectionInfo.x, _selectionInfo.y))
                                                                {
                                                                        move = true;
                                                                        PerformAttack(_selectedUnit, targetUnit, _selectionInfo.x, _selectionInfo.y);
                                                                }

                                                                if (!move)
                                                                {
                                                                        _selectionInfo.Clear();
                                                                        OnSelectedUnitConfirm(x, y);
                                                                }
                                                        }
                                                        else
                                                        {
                                                                SelectUnit(targetUnit);
                                                        }
                                                }
                                        }
                                }
                                else if (_selectionInfo.IsMove())
                                {
                                        Unit targetUnit = GetUnitAtTile(x, y);
                                        if (targetUnit == null)
                                        {
                                                if (x == _selectionInfo.x && y == _selectionInfo.y)
                                                {
                                                        PerformMove(_selectedUnit, x, y);
                                                }
                                                else
                                                {
                                                        _selectionInfo.Clear();
                                                        OnSelectedUnitConfirm(x, y);
                                                }
                                        }
                                        else
                                        {
                                                if (targetUnit.GetPlayer() == _selectedUnit.GetPlayer())
                                                {
                                                        SelectUnit(targetUnit);
                                                }
                                                else
                                                {
                                                        int foundIndex = _selectedUnit.FindAttackTile(targetUnit);
                                                        if (foundIndex >= 0)
                                                        {
                                                                var move = false;

                                                                if (_selectedUnit.AttackTiles[foundIndex].Contains(_selectionInfo.x, _selectionInfo.y))
                                                                {
                                                                        move = true;
                                                                        PerformAttack(_selectedUnit, targetUnit, _selectionInfo.x, _selectionInfo.y);
                                                                }

                                                                if (!move)
                                                                {
                                                                        _selectionInfo.Clear();
                                                                        OnSelectedUnitConfirm(x, y);
                                                                }
                                                        }
                                                        else
                                                        {
                                                                SelectUnit(targetUnit);
                                                        }
                                                }
                                        }
                                }
                                else
                                {
                                        OnSelectUnitAt(x, y);
                                }
                        }
                        else
                        {
                                if (_selectionInfo.IsSkill())
                                {
                                        var move = false;

                                        // A skill is confirmed by tapping either the stored stand
                                        // tile or the stored target tile. Tapping another usable
                                        // skill tile that can be fired at from the same stand tile
                                        // fires there instead.
                                        if (x == _selectionInfo.x && y == _selectionInfo.y ||
                                            x == _selectionInfo.skillX && y == _selectionInfo.skillY)
                                        {
                                                move = true;
                                                PerformSkill(_selectedUnit, _selectionInfo.skillX, _selectionInfo.skillY, _selectionInfo.x, _selectionInfo.y);
                                        }
                                        else if(_selectedUnit.CanSkill(x, y))
                                        {
                                                int foundIndex = _selectedUnit.FindSkillTile(x, y);
                                                if (foundIndex >= 0 && _selectedUnit.SkillTiles[foundIndex].Contains(_selectionInfo.x, _selectionInfo.y))
                                                {
                                                        move = true;
                                                        PerformSkill(_selectedUnit, x, y, _selectionInfo.x, _selectionInfo.y);
                                                }
                                        }

                                        if (!move)
                                        {
                                                _selectionInfo.Clear();
                                                OnSelectedUnitConfirm(x, y);
                                        }
                                }
                                else
                                {
                                        OnSelectUnitAt(x, y);
                                }
                        }
                }
                else
                {
                        OnSelectUnitAt(x, y);
                }
        }
        else // No move info
        {
                // Show possible moves
                if (_selectionState == SelectionState.SelectTarget)
                {
                        if (!_inSkillMode)
                        {
                                Unit targetUnit = GetUnitAtTile(x, y);
                                if (targetUnit == null)
                                {
                                        // Move
                                        if (_selectedUnit.CanMove(x, y))
                                        {
                                                // A first tap on a reachable empty tile stores a
                                                // move, and an unreachable one deselects.
                                                _selectionInfo.SetMove(x, y);
                                                SpawnSelectionHighlights(_selectedUnit, _inSkillMode);
                                        }
                                        else
                                        {
                                                SelectUnit(null);
                                        }
                                }
                                else
                                {
                                        if (targetUnit.GetPlayer() == _selectedUnit.GetPlayer())
                                        {
                                                SelectUnit(targetUnit);
                                        }
                                        else
                                        {
                                                int foundIndex = _selectedUnit.FindAttackTile(targetUnit);
                                                if (foundIndex >= 0)
                                                {
                                                        // Attack
                                                        if (_selectedUnit.GetMovesLeft() <= 0)
                                                        {
                                                                // With no moves left, the attack is made at once
                                                                // from where the unit stands instead of waiting for
                                                                // a second tap.
                                                                PerformAttack(_selectedUnit, targetUnit, _selectedUnit.GetX(), _selectedUnit.GetY());
                                                        }
                                                        else
                                                        {
                                                                // Otherwise the closest firing position for this
                                                                // target is stored and shown for confirmation.
                                                                MoveTile closestAttack = _selectedUnit.AttackTiles[foundIndex].FindClosest();
                                                                _selectionInfo.SetAttack(closestAttack.x, closestAttack.y, targetUnit);
                                                                SpawnSelectionHighlights(_selectedUnit, _inSkillMode);
                                                        }
                                                }
                                                else
                                                {
                                                        SelectUnit(targetUnit);
                                                }
                                        }
                                }
                        }
                        else if (_inSkillMode)
                        {
                                var hasSkill = false;

                                // Skill
                                if (_selectedUnit.CanSkill(x, y))
                                {
                                        int foundIndex = _selectedUnit.FindSkillTile(x, y);
                                        if (foundIndex >= 0)
                                        {
                                                hasSkill = true;
                                                if (_selectedUnit.GetMovesLeft() <= 0)
                                                {
                                                        PerformSkill(_selectedUnit, x, y, _selectedUnit.GetX(), _selectedUnit.GetY());
                                                }
                                                else
                                                {
                                                        MoveTile closestAttack = _selectedUnit.SkillTiles[foundIndex].FindClosest();

                                                        _selectionInfo.SetSkill(closestAttack.x, closestAttack.y, x, y);
                                                        SpawnSelectionHighlights(_selectedUnit, _inSkillMode);
                                                }
                                        }
                                }

                                if (!hasSkill)
                                {
                                        Unit unitAtPos = GetUnitAtTile(x, y);

                                        if (unitAtPos == null)
                                        {
                                                SelectUnit(null);
                                        }
                                        else
                                        {
                                                SelectUnit(unitAtPos);
                                        }
                                }
                        }
                }
                else
                {
                        OnSelectUnitAt(x, y);
                }
        }
    }

    // The classic way
    void OnSelectedUnitCommand(int x, int y)
    {
        // One-tap input, where a tap carries out the action at once. An empty reachable tile is
        // moved to; when it is not reachable but a drag is under way, the unit moves to the last
        // tile of the drag history if that tile is reachable. An enemy in range is attacked from
        // the firing position FindInHistory picks from the drag path, or from FindClosest when not
        // dragging. Own units are selected, and other taps deselect.
        if (_selectedUnit == null || !IsCurrentPlayer(_selectedUnit.GetPlayer()))
        {
                OnSelectUnitAt(x, y);
                return;
        }

        switch (_selectionState)
        {
                case SelectionState.NoSelection:
                        OnSelectUnitAt(x, y);
                        break;
                case SelectionState.SelectTarget:
                        if (!_inSkillMode)
                        {
                                Unit unitAtPos = GetUnitAtTile(x, y);

                                if (unitAtPos == null)
                                {
                                        if (_selectedUnit.CanMove(x, y))
                                        {
                                                PerformMove(_selectedUnit, x, y);
                                        }
                                        else if (_draggingSelectedUnit && _dragHistory.Count > 0 &&
                                                 _selectedUnit.CanMove(_dragHistory[_dragHistory.Count - 1].x, _dragHistory[_dragHistory.Count - 1].y))
                                        {
                                                PerformMove(_selectedUnit, _dragHistory[_dragHistory.Count - 1].x, _dragHistory[_dragHistory.Count - 1].y);
                                        }
                                        else
                                        {
                                                SelectUnit(null);
                                        }
                                }
                                else
                                {
                                        if (unitAtPos.GetPlayer() == _selectedUnit.GetPlayer())
                                        {
                                                // Tapping the selected unit itself keeps the
                                                // selection as it is.
                                                if (unitAtPos != _selectedUnit)
                                                {
                                                        SelectUnit(unitAtPos);
                                                }
                                        }
                                        else
                                        {
                                                int foundIndex = _selectedUnit.FindAttackTile(unitAtPos);
                                                if (foundIndex >= 0)
                                                {
                                                        AttackTile attackTile = _selectedUnit.AttackTiles[foundIndex];
                                                        MoveTile closestAttack = _draggingSelectedUnit ? attackTile.FindInHistory(_dragHistory) : attackTile.FindClosest();
                                                        PerformAttack(_selectedUnit, unitAtPos, closestAttack.x, closestAttack.y);
                                                }
                                                else
                                                {
                                                        SelectUnit(unitAtPos);
                                                }
                                        }
                                }
                        }
                        else
                        {
                                var hasSkill = false;

                                if (_selectedUnit.CanSkill(x, y))
                                {
                                        int foundIndex = _selectedUnit.FindSkillTile(x, y);
                                        if (foundIndex >= 0)
                                        {
                                                hasSkill = true;
                                                AttackTile skillTile = _selectedUnit.SkillTiles[foundIndex];
                                                MoveTile closestAttack = _draggingSelectedUnit ? skillTile.FindInHistory(_dragHistory) : skillTile.FindClosest();
                                                PerformSkill(_selectedUnit, x, y, closestAttack.x, closestAttack.y);
                                        }
                                }

                                if (!hasSkill)
                                {
                                        Unit unitAtPos = GetUnitAtTile(x, y);

                                        if (unitAtPos == null)
                                        {
                                                SelectUnit(null);
                                        }
                                        else if (unitAtPos != _selectedUnit)
                                        {
                                                SelectUnit(unitAtPos);
                                        }
                                }
                        }

                        break;
                case SelectionState.SelectSpawnPoint:
                        break;
        }
    }

    /// <summary>
    /// Moves a unit along a path within its remaining moves. If the target is its own tile, or
    /// FindShortestPath returns no cost above 0, only the callback runs. Otherwise the move is
    /// recorded from the unit's current tile, its moves are spent by the path cost and the object
    /// walks the path; the board entry changes in Combat_Move only after the walk ends, and the
    /// callback runs after that.
    /// </summary>
    public void Unit_Move(Unit unit, int x, int y, UnityInterface.UnitActionCallback cb)
    {
        int startX = unit.GetX();
        int startY = unit.GetY();
        if (startX == x && startY == y)
        {
                if (cb != null) cb();
                return;
        }
        List<Tile> moves = new List<Tile>();
        int cost = FindShortestPath(ref moves, unit.GetX(), unit.GetY(), x, y, unit.GetMovesLeft(), unit.GetPlayer(), unit.GetFloodFillFlags());
        if (cost > 0)
        {
                Replay_Move(unit, x, y);
                unit.ConsumeMoves(cost);
                UnityInterface.GoTo(unit.GameObject, moves,
                                    () => { Combat_Move(unit, x, y); if (cb != null) cb(); });
        }
        else
        {
                if (cb != null) cb();
        }
    }

    /// <summary>
    /// Attacks from posX, posY, first starting a move there when needed. The move is not awaited,
    /// so the attack is recorded right after the move entry, and the board position follows when
    /// the walk ends. Attacking spends the remaining moves and one attack, and the damage function
    /// passed to UnityInterface.Attack applies the hit and reports whether the target died.
    /// </summary>
    public void Unit_Attack(Unit unit, Unit target, int posX, int posY, UnityInterface.UnitActionCallback cb)
    {
        if (posX != unit.GetX() || posY != unit.GetY())
        {
                Unit_Move(unit, posX, posY, null);
        }
        Replay_Attack(unit, posX, posY, target);
        unit.ConsumeAllMoves();
        unit.ConsumeAttacks(1);
        UnityInterface.Attack(unit.GameObject, target.GameObject, target.GetX(), target.GetY(), cb,
                              () => { return Combat_CauseDamage(unit, target); });
    }

    /// <summary>
    /// Uses the skill on tile x, y from posX, posY, with the same move, recording and spending as
    /// Unit_Attack, and puts the skill on cooldown. An empty target tile counts as an ally target.
    /// The function handed to UseSkill applies the skill and reports whether the unit on the tile
    /// died.
    /// </summary>
    public void Unit_Skill(Unit unit, int x, int y, int posX, int posY, UnityInterface.UnitActionCallback cb)
    {
        if (posX != unit.GetX() || posY != unit.GetY())
        {
                Unit_Move(unit, posX, posY, null);
        }
        Replay_Skill(unit, posX, posY, x, y);
        unit.ConsumeAllMoves();
        unit.ConsumeAttacks(1);

        // Set skill on cooldown
        unit.ResetSkillCooldown();

        var targetUnit = Instance.GetUnitAtTile(x, y);
        object targetObject = targetUnit?.GameObject;
        bool ally = targetUnit != null ? unit.GetPlayer() == targetUnit.GetPlayer() : true;
        UnityInterface.UseSkill(unit.GameObject, targetObject, ally, x, y, cb,
                                () => { return Combat_ApplySkill(unit, x, y); });
    }

    /// <summary>
    /// Moves the object and the board entry at once, with no path, cost or replay entry.
    /// </summary>
    public void Unit_Teleport(Unit unit, int x, int y)
    {
        UnityInterface.Teleport(unit.GameObject, x, y);
        Combat_Move(unit, x, y);
    }

    /// <summary>
    /// clearSpot is false because each unit's old tile ends up holding the other unit. For example,
    /// with A at (1,1) and B at (2,2), clearing would make B's move empty (2,2) after A had just
    /// been stored there, leaving A off the board; without clearing, the tiles end as (2,2)=A and
    /// (1,1)=B.
    /// </summary>
    public void Unit_Swap(Unit unit1, Unit unit2)
    {
        int prevX = unit1.GetX();
        int prevY = unit1.GetY();
        int newX = unit2.GetX();
        int newY = unit2.GetY();
        UnityInterface.Teleport(unit1.GameObject, newX, newY);
        UnityInterface.Teleport(unit2.GameObject, prevX, prevY);
        Combat_Move(unit1, newX, newY, false);
        Combat_Move(unit2, prevX, prevY, false);
    }

    /// <summary>
    /// Like Unit_Teleport, but the object is moved through UnityInterface.TeleportUnit.
    /// </summary>
    public void Unit_Knockback(Unit unit, int x, int y)
    {
        UnityInterface.TeleportUnit(unit.GameObject, x, y, 10.0f);
        Combat_Move(unit, x, y);
    }

    /// <summary>
    /// Looks up the unit on the target tile before applying the skill, refreshes both units'
    /// displays and marks the caches dirty. Returns true only when that unit now has 0 health or
    /// less.
    /// </summary>
    bool Combat_ApplySkill(Unit unit, int x, int y)
    {
        Unit targetUnit = Instance.GetUnitAtTile(x, y);
        unit.UseSkill(x, y);
        OnUnitNumbersChanged(unit);
        DirtyUnits();
        return targetUnit != null && OnUnitNumbersChanged(targetUnit);
    }

    bool Combat_CauseDamage(Unit unit, Unit target)
    {
        unit.DoAttack(target);
        return OnUnitNumbersChanged(target);
    }

    /// <summary>
    /// Refreshes a unit's displayed numbers and returns whether its health is 0 or less; null
    /// returns false. Several callers ignore the result and use the call only to refresh.
    /// </summary>
    public bool OnUnitNumbersChanged(Unit target)
    {
        if (target != null)
        {
                target.UpdateInterface();

                return target.GetHealth() <= 0;
        }
        return false;
    }

    /// <summary>
    /// Commits a position change to the board: it clears the old tile unless clearSpot is false,
    /// stores the unit at x, y, updates the unit and marks the caches dirty. A player 1 unit ending
    /// on the treasure tile sets the instant victory, which the next Update detects.
    /// </summary>
    void Combat_Move(Unit unit, int x, int y, bool clearSpot = true)
    {
        if (clearSpot == true)
        {
                _unitsPositions[GetOffset(unit.GetX(), unit.GetY())] = null;
        }
        _unitsPositions[GetOffset(x, y)] = unit;
        unit.SetXY(x, y);
        OnUnitNumbersChanged(unit);
        DirtyUnits();
        if (_instantVictoryPosition.turns > 0 &&
            _instantVictoryPosition.x == x && _instantVictoryPosition.y == y)
        {
                if (unit.GetPlayer() == 1)
                {
                        _instantVictoryPositionAchieved = true;
                }
        }
    }

    /// <summary>
    /// Finishes a player action: it removes units that died, leaves skill mode and forces the
    /// selected unit to be reselected, so its tiles and highlights match the new board.
    /// </summary>
    public void Combat_OnOperationDone(Unit target)
    {
        Combat_CheckForDeath();
        _inSkillMode = false;
        SelectUnit(_selectedUnit, false, true);
        ScreenManager.Instance.HUDScreen.MoveEnded();
    }

    /// <summary>
    /// Adds a unit to the hurt list once, so Combat_CheckForDeath will examine it, and refreshes
    /// its display.
    /// </summary>
    public void Combat_RegisterUnitHurt(Unit unit)
    {
        if (!_unitsHurt.Contains(unit))
        {
                _unitsHurt.Add(unit);
        }
        OnUnitNumbersChanged(unit);
    }

    /// <summary>
    /// Removes every hurt unit whose health is 0 or less: it gets OnDead, leaves _units and its
    /// tile, and each global modifier of its side gets OnDeath. Player 0 units have no modifier
    /// list and skip that step. The hurt list is emptied afterwards whether or not anything died.
    /// </summary>
    public void Combat_CheckForDeath()
    {

        for (int i = 0; i < _unitsHurt.Count; i++)
        {
                Unit u = _unitsHurt[i];
                if (u != null && u.GetHealth() <= 0)
                {
                        u.OnDead();
                        _units.Remove(u);
                        _unitsPositions[GetOffset(u.GetX(), u.GetY())] = null;
                        if (u.GetPlayer() > 0)
                        {
                                int playerIdx = u.GetPlayer() - 1;
                                // Modifier lists are per side, index 0 for player 1 and index 1
                                // for player 2.
                                for (int j = 0; j < _globalModifiers[playerIdx].Count; j++)
                                {
                                        _globalModifiers[playerIdx][j].OnDeath(u);
                                }
                        }
                        DirtyUnits();
                }
        }

        _unitsHurt.Clear();
    }

    /// <summary>
    /// player is 1 or 2, and it indexes _globalModifiers as player - 1.
    /// </summary>
    public void AddGlobalModifier(int player, IModifier modifier)
    {
        int playerIdx = player - 1;
        _globalModifiers[playerIdx].Add(modifier);
    }

    public void RemoveGlobalModifier(int player, IModifier modifier)
    {
        int playerIdx = player - 1;
        _globalModifiers[playerIdx].Remove(modifier);
    }

    /// <summary>
    /// Ends the current side's turn: it records the end, applies tile effects to that side's units,
    /// grants its per-turn spawn points except after the placement phase, and passes the turn. The
    /// placement phase always hands back to player 1, so the first real turn is the player's; after
    /// that turns alternate 1, 2, 1. StartNewTurn then prepares the new side.
    /// </summary>
    public void EndTurn()
    {
        Replay_EndTurn(_currentTurn);

        ApplyEndTurnTileEffects();

        if (!_initialTurn)
        {
                // For example, with "spawns" 1, each end of the player's turn after placement adds
                // 1 point to player 1.
                CollectSpawnPoints(_currentTurn, _spawnPointsPerTurn[_currentTurn - 1]);
        }

        if (_initialTurn)
        {
                _currentTurn = 1;
        } // Starts always from player on the first turn
        else if (_currentTurn == 1)
        {
                _currentTurn = 2;
        }
        else
        {
                _currentTurn = 1;
        }

        _initialTurn = false;
        StartNewTurn();
    }

    /// <summary>
    /// Applies each tile's effects to the units of the side ending its turn. "spawn" adds points to
    /// that side regardless of flying, while "heal" and "lava" only touch units that cannot fly.
    /// Lava damage has no originator and does not count as an attack.
    /// </summary>
    void ApplyEndTurnTileEffects()
    {
        for (int i = 0; i < _units.Count; i++)
        {
                Unit unit = _units[i];

                if (IsCurrentPlayer(unit.GetPlayer()))
                {
                        int offset = GetOffset(unit.GetX(), unit.GetY());
                        JObject effects = _tileEffects[offset];

                        if (effects != null)
                        {
                                foreach (KeyValuePair<string, JToken> effect in effects)
                                {
                                        switch (effect.Key)
                                        {
                                        case "spawn":
                                                CollectSpawnPoints(GetCurrentPlayer(), (int)effect.Value);
                                                break;
                                        case "heal":
                                                if (!unit.CanFly())
                                                        TileHealUnit((int)effect.Value, unit);
                                                break;
                                        case "lava":
                                                if (!unit.CanFly())
                                                        CauseIndirectDamageToUnit(null, (int)effect.Value, unit, false);
                                                break;
                                        }
                                }
                        }
                }
        }
    }

    /// <summary>
    /// Adjusts damage by terrain: the attacker's tile effects add and the target's subtract. A
    /// flying unit ignores its own tile, and a null originator gives no bonus.
    /// </summary>
    public int ApplyDamageTileEffects(int damage, Unit originator, Unit target)
    {
        JObject originatorAttackEffects = null;
        if (originator != null && !originator.CanFly())
        {
                originatorAttackEffects = _tileEffects[GetOffset(originator.GetX(), originator.GetY())];
        }
        JObject targetDefenseEffects = null;
        if (!target.CanFly())
        {
                targetDefenseEffects = _tileEffects[GetOffset(target.GetX(), target.GetY())];
        }

        return ApplyDamageTileEffects(damage, originatorAttackEffects, targetDefenseEffects);
    }

    /// <summary>
    /// Adds every "attack" value of the first set and subtracts every "defense" value of the
    /// second, clamping at 0 after each defense. For example, damage 5 from a tile with attack 1
    /// onto a tile with defense 3 gives 3, and with defense 8 it gives 0.
    /// </summary>
    public int ApplyDamageTileEffects(int damage, JObject originatorEffects, JObject targetEffects)
    {
        if (originatorEffects != null)
        {
                foreach (KeyValuePair<string, JToken> effect in originatorEffects)
                {
                        switch (effect.Key)
                        {
                        case "attack":
                                damage += (int)effect.Value;
                                break;
                        }
                }
        }

        if (targetEffects != null)
        {
                foreach (KeyValuePair<string, JToken> effect in targetEffects)
                {
                        switch (effect.Key)
                        {
                        case "defense":
                                damage -= (int)effect.Value;
                                if (damage < 0)
                                {
                                        damage = 0;
                                }
                                break;
                        }
                }
        }
        return damage;
    }

    public int GetCurrentPlayer()
    {
        return _currentTurn;
    }

    /// <summary>
    /// Calls visitor for each unit of the given player. The loop reads _units by index, so a
    /// visitor that adds or removes units changes which units are visited.
    /// </summary>
    public void VisitUnits(int player, UnitVisitor visitor)
    {
        for (int i = 0; i < _units.Count; ++i)
        {
                if (_units[i].GetPlayer() == player)
                {
                        visitor(_units[i]);
                }
        }
    }

    /// <summary>
    /// Visits every unit whose player differs from the given one, player 0 units included.
    /// </summary>
    public void VisitEnemies(int player, UnitVisitor visitor)
    {
        for (int i = 0; i < _units.Count; ++i)
        {
                if (_units[i].GetPlayer() != player)
                {
                        visitor(_units[i]);
                }
        }
    }

    public void VisitUnits(UnitVisitor visitor)
    {
        for (int i = 0; i < _units.Count; ++i)
        {
                visitor(_units[i]);
        }
    }

    /// <summary>
    /// Prepares the side in _currentTurn. It clears the selection and the chosen summon, runs every
    /// unit's StartNewTurn before any PostStartNewTurn so the second pass sees all units already
    /// reset, and refreshes displays and caches. It then starts the AI chain on player 2's turn
    /// when the AI is enabled, or on player 1's turn updates the hold counter and _turnsElapsed.
    /// </summary>
    void StartNewTurn()
    {
        SelectUnit(null);
        _unitToSpawn = null;

        for (int i = 0; i < _units.Count; ++i)
        {
                _units[i].StartNewTurn(IsCurrentPlayer(_units[i].GetPlayer()));
        }

        for (int i = 0; i < _units.Count; ++i)
        {
                _units[i].PostStartNewTurn(IsCurrentPlayer(_units[i].GetPlayer()));
        }

        for (int i = 0; i < _units.Count; ++i)
        {
                OnUnitNumbersChanged(_units[i]);
        }

        DirtyUnits();

        // Begin ai turn
        if (_currentTurn == 2 && _aiEnabled == true)
        {
                // The AI plans its whole turn at once into _aiMoves and _aiSpawns, and AI_NextMove
                // then plays the moves one by one.
                _ai.CalculateMoves(_aiMoves, _aiSpawns);

                _aiCurrentMove = 0;
                AI_NextMove();
        }

        if (_currentTurn == 1)
        {
                // Victory condition
                if (_victoryPosition.turns > 0)
                {
                        // For example, with turns 2, a player unit on the tile at two consecutive
                        // starts of the player's turn brings the count to 2 and HoldPoint wins.
                        // Leaving the tile once resets the count to 0.
                        Unit unitAtPos = GetUnitAtTile(_victoryPosition.x, _victoryPosition.y);
                        if (unitAtPos != null && unitAtPos.GetPlayer() == 1)
                        {
                                _turnsOnVictoryPosition++;
                        }
                        else
                        {
                                _turnsOnVictoryPosition = 0;
                        }
                }

                _turnsElapsed++;
        }

        // Summon markers stay visible only during the placement phase.
        if (_initialTurn)
        {
                SpawnSummonHighlights(false);
        }
        else
        {
                UnityInterface.ClearSummonHighlights();
        }

        _anyUnitsMoved=false;
    }

    /// <summary>
    /// Plays the AI's planned actions one at a time, with each action's completion callback calling
    /// this method again, and stops as soon as gameplay ends or the match is over. Deaths are
    /// processed before every step, so each action sees the current board. When the queue is done
    /// it spawns the planned units, unless a replay is playing, in which case it asks the replay to
    /// continue.
    /// </summary>
    void AI_NextMove()
    {
        if (IsInGameplay() == false || HasMatchEnded() == true)
        {
                return;
        }

        Combat_CheckForDeath();
        if (_aiCurrentMove < _aiMoves.Count)
        {
                int moveIndex = _aiCurrentMove;
                ++_aiCurrentMove;
                // The unit is kept here: a match that ends while the action plays clears _aiMoves
                // before the callback runs.
                Unit unit = _aiMoves[moveIndex].unit;
                // skillX >= 0 marks a skill action, a target marks an attack, and anything else is
                // a plain move.
                if (_aiMoves[moveIndex].skillX >= 0)
                {
                        Unit_Skill(_aiMoves[moveIndex].unit, _aiMoves[moveIndex].skillX, _aiMoves[moveIndex].skillY, _aiMoves[moveIndex].posX, _aiMoves[moveIndex].posY,
                                   ()=>
                                   {
                                           unit.CheckAllMovesDone();
                                           AI_NextMove();
                                   }
                        );
                }
                else if (_aiMoves[moveIndex].target != null)
                {
                        Unit_Attack(_aiMoves[moveIndex].unit, _aiMoves[moveIndex].target, _aiMoves[moveIndex].posX, _aiMoves[moveIndex].posY,
                                    ()=>
                                    {
                                            unit.CheckAllMovesDone();
                                            AI_NextMove();
                                    }
                        );
                }
                else
                {
                        Unit_Move(_aiMoves[moveIndex].unit, _aiMoves[moveIndex].posX, _aiMoves[moveIndex].posY,
                                  ()=>
                                  {
                                          unit.CheckAllMovesDone();
                                          AI_NextMove();
                                  }
                        );
                }
        }
        else
        {
                _aiCurrentMove = 0;
                _aiMoves.Clear();
                if (_replaying < 0)
                {
                        for (int i = 0; i < _aiSpawns.Count; ++i)
                        {
                                var unitConf = _aiSpawns[i].unitConfig;
                                // These spawns go through SpawnUnit for the side to move, so AI
                                // spawn tiles and spawn points still apply, and refused spawns are
                                // dropped without notice.
                                SpawnUnit(_aiSpawns[i].unitType, _aiSpawns[i].x, _aiSpawns[i].y, _currentTurn, (int)unitConf["level"], unitConf["ai"] as JArray);
                        }
                }
                else
                {
                        _replayMovePending = true;
                }
                _aiSpawns.Clear();
        }
    }

    /// <summary>
    /// Number of danger-zone line objects in use after the last rebuild. The first this many
    /// objects in _dangerZoneObjects are the ones shown.
    /// </summary>
    int _dangerZoneIslands = 0;

    /// <summary>
    /// Shows the tiles the opposing units can move to or attack. It is hidden when switched off or
    /// during the AI's turn, re-shown as is when nothing changed, and otherwise rebuilt. A rebuild
    /// joins the move and attack tiles of every unit that is not on the side to move, not of player
    /// 0 and has a nonzero minimum damage, then splits them into islands of edge-linked tiles, each
    /// drawn with one line object.
    /// </summary>
    void RefreshDangerZone()
    {
        if (_dangerZoneVisible == false || IsAITurn() == true)
        {
                // Hide
                for (int i = 0; i < _dangerZoneObjects.Count; ++i)
                {
                        UnityInterface.SetActive(_dangerZoneObjects[i], false);
                }
        }
        else if (_dangerZoneDirty == false)
        {
                // Show
                for (int i = 0; i < _dangerZoneIslands; i++)
                {
                        UnityInterface.SetActive(_dangerZoneObjects[i], true);
                }
        }
        else
        {
                _dangerZoneDirty = false;
                _dangerZone.Clear();

                // Calculate danger zone
                for (int i = 0; i < _units.Count; ++i)
                {
                        Unit srcUnit = _units[i];

                        int player = srcUnit.GetPlayer();

                        if (player != _currentTurn && player != 0 && srcUnit.GetMinDamage() != 0)
                        {
                                // Each counted unit's own flood fill runs here, reusing the shared
                                // fill buffers.
                                srcUnit.FloodFill(false);

                                for (int j = 0; j < _units[i].MoveTiles.Count; j++)
                                {
                                        Tile tile = new Tile(_units[i].MoveTiles[j].x, _units[i].MoveTiles[j].y);
                                        if (!_dangerZone.Contains(tile))
                                        {
                                                _dangerZone.Add(tile);
                                        }
                                }

                                for (int j = 0; j < _units[i].AttackTiles.Count; j++)
                                {
                                        Tile tile = new Tile(_units[i].AttackTiles[j].x, _units[i].AttackTiles[j].y);
                                        if (!_dangerZone.Contains(tile))
                                        {
                                                _dangerZone.Add(tile);
                                        }
                                }
                        }
                }

                // Hide current
                for (int i = 0; i < _dangerZoneObjects.Count; ++i)
                {
                        UnityInterface.SetActive(_dangerZoneObjects[i], false);
                }

                _dangerZoneIslands = 0;

                // Spawn new islands
                while (_dangerZone.Count > 0)
                {
                        // Islands grow from the last remaining tile. Each pass moves into the
                        // island every tile at Manhattan distance 1 from a member, and passes
                        // repeat until one adds nothing. For example, tiles (0,0), (0,1) and (3,3)
                        // in that order give the island {(3,3)} and then the island {(0,1),
                        // (0,0)}.
                        _dangerZoneIsland.Clear();

                        {
                                int selected = _dangerZone.Count - 1;
                                _dangerZoneIsland.Add(_dangerZone[selected]);
                                _dangerZone.RemoveAt(selected);
                        }

                        bool cont = true;

                        while (cont && _dangerZone.Count > 0)
                        {
                                int index = 0;

                                cont = false;

                                while (index < _dangerZone.Count)
                                {
                                        bool candidate = false;

                                        for (int i = 0; i < _dangerZoneIsland.Count; i++)
                                        {
                                                if (Math.Abs(_dangerZone[index].x - _dangerZoneIsland[i].x) + Math.Abs(_dangerZone[index].y - _dangerZoneIsland[i].y) <= 1)
                                                {
                                                        _dangerZoneIsland.Add(_dangerZone[index]);
                                                        candidate = true;
                                                        break;
                                                }
                                        }

                                        if (candidate)
                                        {
                                                _dangerZone.RemoveAt(index);
                                                cont = true;
                                        }
                                        else
                                        {
                                                ++index;
                                        }
                                }
                        }

                        // The line pool only grows, by one object whenever a rebuild needs more
                        // islands than it holds.
                        if (_dangerZoneObjects.Count <= _dangerZoneIslands)
                        {
                                _dangerZoneObjects.Add(Utils.CreateDangerZoneLineObject());
                        }

                        UnityInterface.SetActive(_dangerZoneObjects[_dangerZoneIslands], true);
                        Utils.SetDangerZoneLines(_dangerZoneObjects[_dangerZoneIslands], _dangerZoneIsland);

                        _dangerZoneIslands++;
                }
        }
    }

    /// <summary>
    /// Uses team.json when it exists and its "version", read as 0 when missing, equals
    /// _teamDocVersion. Otherwise it falls back to the default document, which is saved at once.
    /// </summary>
    void LoadOrCreateTeamDoc()
    {
        string path = Utils.GetJSONDocFullPath("team.json");
        _teamDoc = null;
        if (File.Exists(path) == true)
        {
                _teamDoc = Utils.LoadJSONDoc("team.json");
                if (Utils.JSONGet(_teamDoc, "version", 0) != _teamDocVersion)
                {
                        _teamDoc = null;
                }
        }

        if (_teamDoc == null)
        {
                ResetTeamDoc();
        }
    }

    public void ResetTeamDoc()
    {
        _teamDoc = Utils.LoadTuning("defaultteamdoc.json");
        SaveTeamDoc();
    }

    public void SaveTeamDoc()
    {
        Utils.SaveJSONDoc(_teamDoc, "team.json");
    }

    // Client Interface
    public void Load(string missionName, LogicInterface.LoadCompleted cb)
    {
        // Starts loading a mission, and Update calls cb once the scene, the board and the prefabs
        // are ready. Unload and then Reset clear the previous mission first. During playback the
        // mission comes from the replay, and missionName is not read.
        _loadCompletedCallback = cb;
        _loadingStartedTime = UnityInterface.GetRealTime();

        Unload();

        Reset();

        if (_replaying < 0)
        {
                LoadMission((JObject)_missionsTuning["Missions"][missionName], OnMissionLoadedCallback);
        }
        else
        {
                var mission = _replay["mission"] as JObject;
                LoadMission(mission, OnMissionLoadedCallback);
        }
    }

    /// <summary>
    /// Runs once the board is populated. It starts the placement turn for player 1 and exhausts
    /// player units that may not act in that turn. When the player has no initial spawn points it
    /// skips placement by starting a regular player 1 turn straight away, with no EndTurn and so no
    /// replay entry. _turnsElapsed is zeroed after these calls, so loading does not count as turns.
    /// </summary>
    void OnMissionLoadedCallback()
    {
        StartNewTurn();

        for (int i = 0; i < _units.Count; ++i)
        {
                if (_units[i].GetPlayer() == 1)
                {
                        if (!_units[i].CanMoveInitialTurn())
                        {
                                _units[i].ConsumeAllMoves();
                                _units[i].ConsumeAllAttacks();
                                _units[i].CheckAllMovesDone();
                        }
                }
        }

        if (_initialTurn && _spawnPoints[0] == 0)
        {
                _initialTurn = false;
                StartNewTurn();
        }

        _turnsElapsed = 0;

        if (_replaying >= 0)
        {
                // Playback starts reading actions on the next frame.
                _replayMovePending = true;
        }

        // Danger-zone visibility is restored from the team document's "dz" value, which defaults
        // to off.
        _dangerZoneVisible = Utils.JSONGet(_teamDoc, "dz", false);
        RefreshDangerZone();
    }

    /// <summary>
    /// Leaves gameplay: destroys the tracked scene objects, clears the highlights and hides the
    /// danger-zone lines, which stay in the pool.
    /// </summary>
    public void Unload()
    {
        _inGameplay = false;

        ClearUnityObjects();

        UnityInterface.ClearHighlights();

        for (int i = 0; i < _dangerZoneObjects.Count; ++i)
        {
                UnityInterface.SetActive(_dangerZoneObjects[i], false);
        }
    }

    public bool IsSpawningTurn()
    {
        return _initialTurn;
    }

    /// <summary>
    /// Starts a drag at x, y. The history is reset to this tile, tutorial restrictions are checked,
    /// and the unit there is selected if it is not already. Returns true only when a unit of the
    /// side to move that is not done is selected, which is also the condition for OnDrag to act.
    /// </summary>
    public bool OnBeginDrag(int x, int y)
    {
        _dragHistory.Clear();

        if (!IsInGameplay())
        {
                return false;
        }

        if (Tutorial.Instance.GetActiveTutorial() != null)
        {
                if (Tutorial.Instance.ValidateTileClick(x, y) == false)
                {
                        ScreenManager.Instance.TutorialOverlays.Locked.Show(x, y);
                        return false;
                }
        }

        _dragHistory.Add(new Tile(x, y));

        if (_selectionState != SelectionState.SelectTarget || _selectedUnit == null ||
            _selectedUnit.GetX() != x || _selectedUnit.GetY() != y)
        {
                OnSelectUnitAt(x, y); // Remember to update the movement/attack tiles when starting to drag (maybe its not selected yet)
        }
        _draggingSelectedUnit = _selectedUnit != null && IsCurrentPlayer(_selectedUnit.GetPlayer()) && !_selectedUnit.GetIsDone();
        return _draggingSelectedUnit;
    }

    /// <summary>
    /// Previews a drag. It decides the tile the unit would end on (teleportX, teleportY), draws the
    /// path there, flashes the target or the targets in reach, and keeps the drag history up to
    /// date. The preview stays on the last history tile unless the pointer is on the unit's own
    /// tile, on a reachable empty tile, or on an enemy or skill target in range, which previews the
    /// firing position picked from the history.
    /// </summary>
    public void OnDrag(int x, int y)
    {
        if (_draggingSelectedUnit && _selectedUnit != null && _selectionState == SelectionState.SelectTarget)
        {
                // The preview starts from the last tile the drag passed, or from the unit's own
                // tile when the history is empty.
                int teleportX = _dragHistory.Count > 0 ? _dragHistory[_dragHistory.Count - 1].x : _selectedUnit.GetX();
                int teleportY = _dragHistory.Count > 0 ? _dragHistory[_dragHistory.Count - 1].y : _selectedUnit.GetY();
                bool attacking = false;
                Unit targetUnit = null;

                // Drag to self = cancel
                if (x == _selectedUnit.GetX() && y == _selectedUnit.GetY())
                {
                        teleportX = _selectedUnit.GetX();
                        teleportY = _selectedUnit.GetY();
                        attacking = true;
                }
                else if (!_inSkillMode)
                {
                        targetUnit = GetUnitAtTile(x, y);

                        if (targetUnit == null && _selectedUnit.CanMove(x, y))
                        {
                                teleportX = x;
                                teleportY = y;
                                attacking = true;
                        }
                        else if (targetUnit != null && targetUnit.GetPlayer() != _selectedUnit.GetPlayer())
                        {
                                int foundIndex = _selectedUnit.FindAttackTile(targetUnit);
                                if (foundIndex >= 0)
                                {
                                        AttackTile attackTile = _selectedUnit.AttackTiles[foundIndex];
                                        MoveTile closestTile = attackTile.FindInHistory(_dragHistory);
                                        teleportX = closestTile.x;
                                        teleportY = closestTile.y;
                                        attacking = true;
                                }
                                else
                                {
                                        targetUnit = null; // Not attacking
                                }
                        }
                        else
                        {
                                targetUnit = null; // Not attacking
                        }

                        // EventShowUnitVS gets the hovered enemy, or null when no attack is
                        // previewed.
                        ScreenManager.Instance.HUDScreen.EventShowUnitVS(_selectedUnit, targetUnit, false);
                }
                else // On skill mode
                {
                        targetUnit = null;

                        if (_selectedUnit.CanSkill(x, y))
                        {
                                int foundIndex = _selectedUnit.FindSkillTile(x, y);
                                if (foundIndex >= 0)
                                {
                                        AttackTile skillTile = _selectedUnit.SkillTiles[foundIndex];
                                        MoveTile closestTile = skillTile.FindInHistory(_dragHistory);
                                        teleportX = closestTile.x;
                                        teleportY = closestTile.y;
                                        attacking = true;

                                        targetUnit = GetUnitAtTile(x, y);
                                        if (targetUnit == null)
                                        {
                                                // An empty skill target is passed to the HUD as the
                                                // unit itself.
                                                targetUnit = _selectedUnit;
                                        }
                                }
                        }

                        // In skill mode, a reachable tile that is not a skill target still
                        // previews a move.
                        if (!attacking)
                        {
                                if (_selectedUnit.CanMove(x, y))
                                {
                                        teleportX = x;
                                        teleportY = y;
                                        attacking = true;
                                }
                        }

                        ScreenManager.Instance.HUDScreen.EventShowUnitVS(_selectedUnit, targetUnit, true);
                }

                // Remove history, after x,y if needed
                Tile draggingTile = new Tile(x, y);
                {
                        // Re-entering a tile already in the history cuts everything after it, so
                        // dragging back retraces the path. For example, history A, B, C, D and a
                        // drag onto B leave A, B; a new tile E is appended.
                        int idx = _dragHistory.IndexOf(draggingTile);
                        if (idx >= 0)
                        {
                                _dragHistory.RemoveRange(idx + 1, _dragHistory.Count - idx - 1);
                        }
                        else
                        {
                                _dragHistory.Add(draggingTile);
                        }
                }

                // The path and the flashes are rebuilt only when the pointer enters a different
                // tile, since FindShortestPath runs a whole fill.
                if (x != _draggingLastTile.x || y != _draggingLastTile.y)
                {
                        _draggingLastTile = new Tile(x, y);

                        // The preview path uses the unit's remaining moves, and an unreachable
                        // preview tile leaves _dragPath empty.
                        FindShortestPath(ref _dragPath, _selectedUnit.GetX(), _selectedUnit.GetY(), teleportX, teleportY, _selectedUnit.GetMovesLeft(), _selectedUnit.GetPlayer(), _selectedUnit.GetFloodFillFlags());

                        UnityInterface.ClearSmallHighlights();

                        UnityInterface.SpawnSmallHighlight(teleportX, teleportY, _dragPath, 1, 1, 1, 1);

                        _dragFlashing.Clear();
                        // A chosen target flashes alone. Otherwise every usable skill tile, or
                        // every enemy attack tile, that can be fired at from the preview tile
                        // flashes.
                        if (attacking && targetUnit != null)
                        {
                                _dragFlashing.Add(new Tile(x, y));
                        }
                        else if (_inSkillMode)
                        {
                                for (int i = 0; i < _selectedUnit.SkillTiles.Count; i++)
                                {
                                        if (_selectedUnit.CanSkill(_selectedUnit.SkillTiles[i].x, _selectedUnit.SkillTiles[i].y) == true)
                                        {
                                                if (_selectedUnit.SkillTiles[i].pos.FindIndex(t => t.x == teleportX && t.y == teleportY) >= 0)
                                                {
                                                        _dragFlashing.Add(new Tile(_selectedUnit.SkillTiles[i].x, _selectedUnit.SkillTiles[i].y));
                                                }
                                        }
                                }
                        }
                        else
                        {
                                for (int i = 0; i < _selectedUnit.AttackTiles.Count; i++)
                                {
                                        var otherUnit = GetUnitAtTile(_selectedUnit.AttackTiles[i].x, _selectedUnit.AttackTiles[i].y);

                                        if (otherUnit != null)
                                        {
                                                if (otherUnit.GetPlayer() != _selectedUnit.GetPlayer())
                                                {
                                                        if (_selectedUnit.AttackTiles[i].pos.FindIndex(t => t.x == teleportX && t.y == teleportY) >= 0)
                                                        {
                                                                _dragFlashing.Add(new Tile(_selectedUnit.AttackTiles[i].x, _selectedUnit.AttackTiles[i].y));
                                                        }
                                                }
                                        }
                                }
                        }

                        UnityInterface.FlashHighlights(_dragFlashing);
                }
        }
    }

    /// <summary>
    /// Ends a drag. A drop the tutorial forbids is cancelled; otherwise a valid drag runs as a
    /// one-tap command on the drop tile, whatever the tap mode. CancelDrag always runs last to
    /// clear the previews.
    /// </summary>
    public void OnDrop(int x, int y)
    {
        if (Tutorial.Instance.GetActiveTutorial() != null)
        {
                if (Tutorial.Instance.ValidateTileClick(x, y) == false)
                {
                        ScreenManager.Instance.TutorialOverlays.Locked.Show(x, y);
                        CancelDrag();
                        return;
                }
        }

        if (_draggingSelectedUnit && _selectedUnit != null && _selectionState == SelectionState.SelectTarget)
        {
                OnSelectedUnitCommand(x, y);
        }

        CancelDrag();
    }

    /// <summary>
    /// Clears the drag previews and flashing, and puts the dragged unit's object back on its board
    /// tile.
    /// </summary>
    public void CancelDrag()
    {
        _draggingLastTile = new Tile(-1, -1);

        _dragFlashing.Clear();
        UnityInterface.FlashHighlights(_dragFlashing);

        UnityInterface.ClearSmallHighlights();

        if (_draggingSelectedUnit && _selectedUnit != null)
        {
                UnityInterface.Teleport(_selectedUnit.GameObject, _selectedUnit.GetX(), _selectedUnit.GetY());
        }

        _draggingSelectedUnit = false;
    }

    /// <summary>
    /// Routes a tap by selection state: to selection, to the one-tap or two-tap handler, or to
    /// summoning. In summon mode a successful spawn refreshes or clears the spawn markers depending
    /// on whether another summon is affordable, and a failed spawn leaves summon mode and treats
    /// the tap as a selection. A sound plays when the selected unit changed.
    /// </summary>
    public void OnTileClicked(int x, int y)
    {
        // Tutorial override
        if (Tutorial.Instance.GetActiveTutorial() != null)
        {
                if (Tutorial.Instance.ValidateTileClick(x, y) == false)
                {
                        ScreenManager.Instance.TutorialOverlays.Locked.Show(x, y);
                        return;
                }
        }

        Unit prevUnit = _selectedUnit;

        switch (_selectionState)
        {
                case SelectionState.NoSelection:
                        OnSelectUnitAt(x, y);
                        break;
                case SelectionState.SelectTarget:
                        if (_selectionConfirmation)
                        {
                                OnSelectedUnitConfirm(x, y);
                        }
                        else
                        {
                                OnSelectedUnitCommand(x, y);
                        }
                        break;
                case SelectionState.SelectSpawnPoint:
                        if (SpawnPlayerUnitAt(x, y))
                        {
                                if (CanSpawn())
                                {
                                        SpawnSummonHighlights(true);
                                }
                                else
                                {
                                        UnityInterface.ClearSummonHighlights();
                                }
                        }
                        else
                        {
                                ScreenManager.Instance.HUDScreen.EventUnitToSpawnDeselected();
                                OnSelectUnitAt(x, y);
                        }
                        break;
        }

        if (prevUnit != _selectedUnit)
        {
                if (_selectedUnit == null)
                {
                        ScreenManager.Audio.gameplaySFX.hudSFX.selectTile.Play();
                }
                else
                {
                        ScreenManager.Audio.gameplaySFX.hudSFX.selectUnit.Play();
                }
        }
    }

    /// <summary>
    /// Ignored while a tutorial restricts the board. Otherwise it clears the selection unless
    /// summoning.
    /// </summary>
    public void OnTilesDeselected()
    {
        if (Tutorial.Instance.IsBoardClickable() == false ||
            Tutorial.Instance.TileWhitelist.Count > 0)
        {
                return;
        }

        if (_selectionState != SelectionState.SelectSpawnPoint)
        {
                SelectUnit(null);
        }
    }

    /// <summary>
    /// Enters summon mode for a unit id, or leaves it when given null. Entering deselects any unit
    /// and shows strong markers, and leaving keeps the placement markers only during the placement
    /// phase.
    /// </summary>
    public void SelectUnitToSpawn(string unitId)
    {
        _unitToSpawn = unitId;

        if (unitId == null)
        {
                _selectionState = SelectionState.NoSelection;

                if (_initialTurn)
                {
                        SpawnSummonHighlights(false);
                }
                else
                {
                        UnityInterface.ClearSummonHighlights();
                }
        }
        else
        {
                SelectUnit(null);
                _selectionState = SelectionState.SelectSpawnPoint;
                SpawnSummonHighlights(true);
        }
    }

    public bool IsInGameplay()
    {
        return _inGameplay;
    }

    public bool HasMatchEnded()
    {
        return _matchEnded;
    }

    public bool CanAISpawn()
    {
        // Needs both a spawn list and at least one AI spawn tile.
        return _aiSpawnList != null && _aiSpawnTiles.Count > 0;
    }

    /// <summary>
    /// Decides whether the side to move can still act. A free summon tile with at least 2 points
    /// answers true first. Otherwise any action already taken this turn answers false, and failing
    /// that, any unit of the side not yet done answers true.
    /// </summary>
    public bool HaveActionsLeft()
    {
        // can spawn on untaken tile
        if (_spawnPoints[_currentTurn - 1] >= 2)
        {
                for (int i = 0; i < _unitSpawnPoints.Count; ++i)
                {
                        if (GetUnitAtTile(_unitSpawnPoints[i].x, _unitSpawnPoints[i].y) == null)
                        {
                                return true;
                        }
                }
        }

        // do we still need to face the selected unit move/attack action?
        // we have to do this to allow the "unmove" interaction
        if (_anyUnitsMoved)
        {
                return false;
        }

        // does some player unit have movement/attack left?
        for (int i = 0; i < _units.Count; ++i)
        {
                var unit = _units[i];
                if (IsCurrentPlayer(unit.GetPlayer()) && !unit.CheckAllMovesDone())
                {
                        return true;
                }
        }

        return false;
    }

    /// <summary>
    /// An AI turn needs both that player 2 is to move and that the AI is switched on.
    /// </summary>
    public bool IsAITurn()
    {
        return IsCurrentPlayer(2) && _aiEnabled;
    }

    public List<string> GetUnitsSpawned()
    {
        return _playerSpawnedUnits;
    }

    public Unit GetSelectedUnit()
    {
        return _selectedUnit;
    }

    public Unit GetPlayerUnit()
    {
        return _player;
    }

    public bool HaveDelayedUnits()
    {
        return _delayedUnits.Count > 0;
    }

    // Debug
    bool _debugWin=false;

    public void ToggleGodMode()
    {
        _godMode = !_godMode;
    }

    /// <summary>
    /// Switches between one-tap and two-tap input.
    /// </summary>
    public void ToggleOneTap()
    {
        _selectionConfirmation = !_selectionConfirmation;
    }

    public void ToggleSelectionPredict()
    {
        _selectionPrediction = !_selectionPrediction;
    }

    public bool IsSelectionPredict()
    {
        return _selectionPrediction;
    }

    public bool IsTwoTap()
    {
        return _selectionConfirmation;
    }

    public bool GodMode()
    {
        return _godMode;
    }

    /// <summary>
    /// Stores the new visibility through Commands.SetDangerZone and redraws at once.
    /// </summary>
    public void ToggleDangerZone()
    {
        _dangerZoneVisible = !_dangerZoneVisible;
        Commands.SetDangerZone(_dangerZoneVisible);
        RefreshDangerZone();
    }

    public bool IsDangerZoneVisible()
    {
        return _dangerZoneVisible;
    }

    public int GetTurnCount()
    {
        return _turnsElapsed;
    }

    // Player's Spawn
    public bool CanSpawn()
    {
        // Needs at least 2 points for the side to move, the same threshold HaveActionsLeft uses.
        // The actual cost of a type is checked in SpawnUnit.
        return _spawnPoints[_currentTurn - 1] >= 2;
    }

    public bool IsPossibleSpawn()
    {
        // Summoning is possible in this mission when the player starts with points or earns them
        // each turn.
        return _spawnPoints[0] > 0 || _spawnPointsPerTurn[0] > 0;
    }

    public long GetMissionStartTime()
    {
        return _timeInMission;
    }

    public string GetUnitToSpawn()
    {
        return _unitToSpawn;
    }

    public List<Unit> GetUnits()
    {
        return _units;
    }

    public List<Tile> GetStartSpawnTiles()
    {
        return _startSpawnPoints;
    }

    public List<Tile> GetUnitSpawnTiles()
    {
        return _unitSpawnPoints;
    }

    public JObject GetAISpawnList()
    {
        return _aiSpawnList;
    }

    public List<Tile> GetAISpawnTiles()
    {
        return _aiSpawnTiles;
    }

    /// <summary>
    /// player is 1 or 2, and 0 would index outside the array.
    /// </summary>
    public int GetSpawnPoints(int player)
    {
        return _spawnPoints[player - 1];
    }

    public int GetInitialSpawnPoints(int player)
    {
        return _initialSpawnPoints[player - 1];
    }

    /// <summary>
    /// Asserts that the side can pay before subtracting. SpawnUnit checks the cost first.
    /// </summary>
    void SpendSpawnPoints(int player, int spawnCost)
    {
        Utils.Assert(_spawnPoints[player - 1] >= spawnCost);
        _spawnPoints[player - 1] -= spawnCost;
    }

    public void CollectSpawnPoints(int player, int points)
    {
        _spawnPoints[player - 1] += points;
    }

    public float GetWaitForAIToSpawn()
    {
        return _waiting_for_ai_spawn;
    }

    /// <summary>
    /// Applies damage outside the normal attack flow, such as lava at turn end, and plays a hit or
    /// a death on the unit's object when damage landed. On a death, deaths are processed when the
    /// die animation reports back. A null originator is allowed.
    /// </summary>
    public void CauseIndirectDamageToUnit(Unit originator, int damage, Unit unit, bool fromAttack)
    {
        int unitDamage = unit.ApplyDamage(originator, damage, fromAttack);
        bool dead = OnUnitNumbersChanged(unit);

        // Nothing is played when the damage was fully absorbed.
        if (unitDamage > 0)
        {
                if (dead)
                {
                        UnityInterface.Die(unit.GameObject, originator?.GameObject, () => Combat_CheckForDeath());
                }
                else
                {
                        UnityInterface.TakeHit(unit.GameObject, originator?.GameObject, null);
                }
        }
    }

    /// <summary>
    /// Won when no player 2 unit is left in _units. Dead units leave that list in
    /// Combat_CheckForDeath, and units still waiting for a delayed prefab already count as present.
    /// </summary>
    public bool VictoryCondition_EnemiesDead()
    {
        bool enemiesPresent = false;
        for (int i = 0; i < _units.Count; ++i)
        {
                if (_units[i].GetPlayer() == 2)
                {
                        enemiesPresent = true;
                        break;
                }
        }
        return !enemiesPresent;
    }

    /// <summary>
    /// For example, turns 5 is met when the player's turn has started five times after loading.
    /// </summary>
    public bool VictoryCondition_TurnsElapsed()
    {
        return _turnsToVictory > 0 && _turnsElapsed >= _turnsToVictory;
    }

    public bool VictoryCondition_InstantVictoryPosition()
    {
        return _instantVictoryPositionAchieved;
    }

    public bool VictoryCondition_DebugWin()
    {
        return _debugWin;
    }

    /// <summary>
    /// False when the mission names no enemy targets, and otherwise true once all of them are dead.
    /// </summary>
    public bool VictoryCondition_KillEnemyTarget()
    {
        if (_enemyTargets.Count == 0)
        {
                return false;
        }

        for (int i = 0; i < _enemyTargets.Count; ++i)
        {
                if (!_enemyTargets[i].IsDead())
                {
                        return false;
                }
        }
        return true;
    }

    public bool VictoryCondition_HoldPoint()
    {
        if (_victoryPosition.turns <= 0)
        {
                return false;
        }

        return _turnsOnVictoryPosition >= _victoryPosition.turns;
    }

    /// <summary>
    /// Any dead friendly target, the avatar included, loses the match.
    /// </summary>
    public bool DefeatCondition_TargetDies()
    {
        for (int i = 0; i < _friendlyTargets.Count; i++)
        {
                if (_friendlyTargets[i].IsDead()) return true;
        }

        return false;
    }

    public string GetVictoryConditionsText()
    {
        if (_victoryConditionText == null)
        {
                // Shown when the mission has no "victory_text".
                return "Defeat all enemies";
        }
        return _victoryConditionText;
    }

    /// <summary>
    /// Heals without a source and refreshes the display.
    /// </summary>
    void TileHealUnit(int heal, Unit unit)
    {
        unit.ApplyHealth(null, heal);
        OnUnitNumbersChanged(unit);
    }

    /// <summary>
    /// Places the avatar. While recording, its configuration comes from the current equipment and
    /// is logged with the team document's equipment; during playback it is read back from the
    /// replay. The avatar is a level 1 unit of player 1, is added as a friendly target and is
    /// placed on the board without spawn rules or costs.
    /// </summary>
    Unit SpawnPlayer(int x, int y)
    {
        var player = Player.ConfigFromEquipment();
        if (_replaying < 0)
        {
                // log to replay
                _replay["player"] = player;
                _replay["equipment"] = TeamDoc["player"] as JObject;
        }
        else
        {
                player = _replay["player"] as JObject;
        }

        Unit unit = new Unit(player, "player", x, y, 1, 1, null, null);

        // avatar overrides
        unit.SetPlayerAvatar();

        _player = unit;
        _friendlyTargets.Add(_player);
        _unitsPositions[GetOffset(x, y)] = unit;
        _units.Add(unit);
        string prefab = unit.GetPrefab();

        _unitsSpawning.Add(unit);
        UnityInterface.SpawnPrefab(prefab, x, y, 0, -90, (obj) => OnPlayerUnitSpawned(unit, obj));

        return unit;
    }

    /// <summary>
    /// Dresses the avatar, passing null equipment while recording and the replay's recorded
    /// equipment during playback, then attaches it like any other unit.
    /// </summary>
    void OnPlayerUnitSpawned(Unit unit, System.Object obj)
    {
        if (_replaying < 0)
        {
                PlayerAvatar.DressPlayer(obj, null, null);
        }
        else
        {
                PlayerAvatar.DressPlayer(obj, _replay["equipment"] as JObject, null);
        }

        OnUnitSpawned(unit, obj);
    }

    public JObject GetCampaignTuning(string campaign)
    {
        return _campaignTuning["Campaign"][campaign] as JObject;
    }

    public JObject GetEnergyTuning(string energyType)
    {
        return _energyTuning["Energy"][energyType] as JObject;
    }

    /// <summary>
    /// Allocates the shared flood-fill buffers once, each sized for the whole board.
    /// </summary>
    void FloodFillCreate()
    {
        int boardSize = _width * _height;
        _openList        = new List<FloodFillNode>(boardSize);
        _attackSeedList  = new List<MoveTile>(boardSize);
        _attackOpenList  = new List<FloodFillAttackNode>(boardSize);
        _skillOpenList   = new List<FloodFillAttackNode>(boardSize);
        _visited         = new int[boardSize];
        _visitedAttack   = new bool[boardSize];
        _visitedSkill    = new bool[boardSize];
        _floodFillPath   = new FloodFillPath[boardSize];
        _floodFillTurns  = new int[boardSize];
    }

    /// <summary>
    /// Prepares a move fill from x, y. It picks the occupancy callback and the air or ground cost
    /// table, empties the queue and the attack seeds, and marks every tile unreached (-1). The
    /// start tile gets cost 0 and becomes both the first queued node and the first attack seed.
    /// </summary>
    void FloodFillResetMove(int x, int y, uint flags, GetPlayerOnXY playerOnXY)
    {
        // Prime the queue with the starting position.

        _playerUnitOnXY = playerOnXY != null ? playerOnXY : DefaultPlayerOnXY;
        _costs = (flags & FLAG_AIR_UNIT) != 0 ? _airCosts : _groundCosts;
        _openList.Clear();
        _attackSeedList.Clear();

        for (int i = 0; i < _visited.Length; ++i)
        {
                _visited[i] = -1;
        }
        int offset = GetOffset(x, y);
        _visited[offset] = 0;
        _openList.Add(new FloodFillNode(x, y, 0));
        _attackSeedList.Add(new MoveTile(x, y, 0));
    }

    /// <summary>
    /// Prepares one skill fill from a seed tile whose move cost is movementCost. The seed is marked
    /// visited and queued with range 0.
    /// </summary>
    void FloodFillResetSkill(int x, int y, int movementCost)
    {
        // Prime the queue with the starting position.
        _skillOpenList.Clear();
        Array.Clear(_visitedSkill, 0, _visitedSkill.Length);
        int offset = GetOffset(x, y);
        _visitedSkill[offset] = true;
        _skillOpenList.Add(new FloodFillAttackNode(x, y, x, y, 0, movementCost));
    }

    /// <summary>
    /// Prepares one attack fill from a seed tile, in the same way as FloodFillResetSkill.
    /// </summary>
    void FloodFillResetAttack(int x, int y, int movementCost)
    {
        // Prime the queue with the starting position.
        _attackOpenList.Clear();
        Array.Clear(_visitedAttack, 0, _visitedAttack.Length);
        int offset = GetOffset(x, y);
        _visitedAttack[offset] = true;
        _attackOpenList.Add(new FloodFillAttackNode(x, y, x, y, 0, movementCost));
    }

    // Move
    void FloodFillMove(int parentX, int parentY, int parentCost, int x, int y)
    {
        // Tries to reach x, y from a parent. The step costs the tile's cost, or a flat 10 with
        // jump blocking, and is taken when the tile is unreached or now cheaper and the total
        // stays within the range plus half the step, rounded down. For example, range 3, parent
        // cost 2 and tile cost 2 give 4, allowed because 4 <= 3 + 1, while tile cost 3 gives 5 > 4
        // and is refused. Tiles of any other player block; tiles of the moving player's own units
        // can be passed.
        int offset = GetOffset(x, y);
        int tileCost = _floodFillInfo.JumpBlocking ? 10 : _costs[offset];
        int cost = parentCost + tileCost;
        if ((_visited[offset] < 0 || _visited[offset] > cost) && cost <= _floodFillInfo.MaxMoveCost + tileCost / 2)
        {
                int containsPlayer = _playerUnitOnXY(offset);
                if (containsPlayer < 0 || containsPlayer == _floodFillInfo.Player)
                {
                        _floodFillPath[offset] = new FloodFillPath(parentX, parentY);
                        _openList.Add(new FloodFillNode(x, y, cost));
                        // Only empty tiles reached for the first time become attack seeds, so a
                        // cheaper route found later adds no second seed, and the seed keeps its
                        // first cost.
                        if (containsPlayer < 0 && _floodFillInfo.UpdateAttackList && _visited[offset] < 0)
                        {
                                _attackSeedList.Add(new MoveTile(x, y, cost));
                        }
                        _visited[offset] = cost;
                }
        }
    }

    /// <summary>
    /// Offers the four edge neighbours that are on the board, and the four diagonals too when
    /// diagonal moves are allowed.
    /// </summary>
    void FloodFillExpandMove(FloodFillNode current)
    {
        if (current.x > 0)
        {
                FloodFillMove(current.x, current.y, current.cost, current.x - 1, current.y);
        }
        if (current.x < _width - 1)
        {
                FloodFillMove(current.x, current.y, current.cost, current.x + 1, current.y);
        }
        if (current.y > 0)
        {
                FloodFillMove(current.x, current.y, current.cost, current.x, current.y - 1);
        }
        if (current.y < _height - 1)
        {
                FloodFillMove(current.x, current.y, current.cost, current.x, current.y + 1);
        }

        if (_floodFillInfo.MoveDiagonal)
        {
                if (current.x > 0 && current.y > 0)
                {
                        FloodFillMove(current.x, current.y, current.cost, current.x - 1, current.y - 1);
                }
                if (current.x < _width - 1 && current.y > 0)
                {
                        FloodFillMove(current.x, current.y, current.cost, current.x + 1, current.y - 1);
                }
                if (current.x > 0 && current.y < _height - 1)
                {
                        FloodFillMove(current.x, current.y, current.cost, current.x - 1, current.y + 1);
                }
                if (current.x < _width - 1 && current.y < _height - 1)
                {
                        FloodFillMove(current.x, current.y, current.cost, current.x + 1, current.y + 1);
                }
        }
    }

    // Attack
    void FloodFillAttack(int x, int y, int newX, int newY, int posX, int posY, int cost, int movementCost)
    {
        // Extends the attack range to a neighbour when it is unvisited in this seed's fill and the
        // total attack cost stays within MaxAttackCost. The firing position and move cost carry
        // over unchanged. For example, range 2 across tiles costing 1 reaches two steps from the
        // seed.
        int offset = GetOffset(newX, newY);
        if (!_visitedAttack[offset])
        {
                int tileCost = cost + _attackCosts[offset];
                if (tileCost <= _floodFillInfo.MaxAttackCost)
                {
                        _visitedAttack[offset] = true;
                        _attackOpenList.Add(new FloodFillAttackNode(newX, newY, posX, posY, tileCost, movementCost));
                }
        }
    }

    /// <summary>
    /// Like FloodFillAttack but limited by MaxSkillCost. A step taken from a node at range 0
    /// records that node's own tile as the firing position.
    /// </summary>
    void FloodFillSkill(int x, int y, int newX, int newY, int posX, int posY, int cost, int movementCost)
    {
        int offset = GetOffset(newX, newY);
        if (!_visitedSkill[offset])
        {
                int tileCost = cost + _attackCosts[offset];
                if (tileCost <= _floodFillInfo.MaxSkillCost)
                {
                        _visitedSkill[offset] = true;
                        if (cost == 0)
                        {
                                _skillOpenList.Add(new FloodFillAttackNode(newX, newY, x, y, tileCost, movementCost));
                        }
                        else
                        {
                                _skillOpenList.Add(new FloodFillAttackNode(newX, newY, posX, posY, tileCost, movementCost));
                        }
                }
        }
    }

    /// <summary>
    /// Calls func for each on-board neighbour of current, diagonals included when attacks may go
    /// diagonal.
    /// </summary>
    void FloodFillExpandAttack(FloodFillAttackNode current, FloodFillFunc func)
    {
        if (current.x > 0)
        {
                func(current.x, current.y, current.x - 1, current.y, current.posX, current.posY, current.cost, current.movementCost);
        }
        if (current.x < _width - 1)
        {
                func(current.x, current.y, current.x + 1, current.y, current.posX, current.posY, current.cost, current.movementCost);
        }
        if (current.y > 0)
        {
                func(current.x, current.y, current.x, current.y - 1, current.posX, current.posY, current.cost, current.movementCost);
        }
        if (current.y < _height - 1)
        {
                func(current.x, current.y, current.x, current.y + 1, current.posX, current.posY, current.cost, current.movementCost);
        }
        if (_floodFillInfo.AttackDiagonal)
        {
                if (current.x > 0 && current.y > 0)
                {
                        func(current.x, current.y, current.x - 1, current.y - 1, current.posX, current.posY, current.cost, current.movementCost);
                }
                if (current.x < _width - 1 && current.y > 0)
                {
                        func(current.x, current.y, current.x + 1, current.y - 1, current.posX, current.posY, current.cost, current.movementCost);
                }
                if (current.x > 0 && current.y < _height - 1)
                {
                        func(current.x, current.y, current.x - 1, current.y + 1, current.posX, current.posY, current.cost, current.movementCost);
                }
                if (current.x < _width - 1 && current.y < _height - 1)
                {
                        func(current.x, current.y, current.x + 1, current.y + 1, current.posX, current.posY, current.cost, current.movementCost);
                }
        }
    }

    /// <summary>
    /// Runs a move fill from the start and stops the first time the target comes off the front of
    /// the queue, returning that node's cost and filling path with the tiles from start to target.
    /// Returns -1, with path left empty, when the target is never reached within maxMoveCost. The
    /// start is made its own parent so that path rebuilding stops there.
    /// </summary>
    public int FindShortestPath(ref List<Tile> path, int fromX, int fromY, int toX, int toY, int maxMoveCost, int player, uint flags)
    {
        // Attack and skill ranges are 0 and no attack seeds are collected, since only the path is
        // wanted.
        _floodFillInfo.Set(maxMoveCost, 0, 0, flags, player, false);
        FloodFillResetMove(fromX, fromY, flags, null);
        path.Clear();

        _floodFillPath[GetOffset(fromX, fromY)] = new FloodFillPath(fromX, fromY);

        while (_openList.Count > 0)
        {
                FloodFillNode current = _openList[0];
                if (current.x == toX && current.y == toY)
                {
                        // Capacity is raised to the board size before rebuilding, so adding the
                        // tiles does not reallocate.
                        path.Capacity = _width * _height;
                        FloodFillBuildPath(ref path, current.x, current.y);
                        return current.cost;
                }
                _openList.RemoveAt(0);
                FloodFillExpandMove(current);
        }
        return -1;
    }

    /// <summary>
    /// For each candidate in moveTiles that is empty according to playerOnXY, counts how many turns
    /// of movementRange it takes to reach a tile isDest accepts. Each round drains the queue, and
    /// every empty tile taken from it is saved once as a start for the next round, with its cost
    /// reset to 0. Returns the lowest turn count over all candidates, or -1 when none reaches a
    /// destination, and leaves in thisTurn every candidate that achieves that count. For example,
    /// range 2 on tiles costing 1 covers 2 steps per round, so a destination 5 steps away takes 3
    /// rounds.
    /// </summary>
    public int FindMultiTurnPath
        (ref List<MoveTile> thisTurn, List<MoveTile> moveTiles, IsMultiTurnDestination isDest, int movementRange,
        int player, uint flags, GetPlayerOnXY playerOnXY = null)
    {
        int multiTurnCost = -1;
        thisTurn.Clear();

        // Only the move settings matter here, and no attack seeds are collected.
        _floodFillInfo.Set(movementRange, 0, 0, flags, player, false);
        for (int i = 0; i < moveTiles.Count; ++i)
        {
                int offset = GetOffset(moveTiles[i].x, moveTiles[i].y);
                if (playerOnXY(offset) >= 0)
                {
                        // Can't stand on tile =  can't use it as a destination
                        continue;
                }

                // Prime the queue with the starting position.
                FloodFillResetMove(moveTiles[i].x, moveTiles[i].y, flags, playerOnXY);

                int turns = 0;
                var found = false;
                // The attack queue and its visited marks are borrowed as the list of next round's
                // starts and as the guard against saving a tile twice across rounds.
                var openAttackList = _attackOpenList;
                Array.Clear(_visitedAttack, 0, _visitedAttack.Length);
                while (!found)
                {
                        openAttackList.Clear();
                        ++turns;
                        while (_openList.Count > 0)
                        {
                                FloodFillNode current = _openList[0];
                                _openList.RemoveAt(0);

                                int currentOffset = GetOffset(current.x, current.y);
                                if (_playerUnitOnXY(currentOffset) < 0)
                                {
                                        if (!_visitedAttack[currentOffset])
                                        {
                                                openAttackList.Add(new FloodFillAttackNode(current.x, current.y, current.x, current.y, current.cost, current.cost));
                                                _visitedAttack[currentOffset] = true;
                                        }
                                        if (isDest(current.x, current.y))
                                        {
                                                found = true;
                                                break;
                                        }
                                }

                                FloodFillExpandMove(current);

                        }

                        if (found)
                        {
                                break;
                        }

                        // A round that reached no empty tile cannot go further, so the candidate
                        // is given up.
                        if (openAttackList.Count == 0)
                        {
                                break;
                        }

                        for (int j = 0; j < openAttackList.Count; ++j)
                        {
                                _openList.Add(new FloodFillNode(openAttackList[j].x, openAttackList[j].y, 0));
                                // Next round's starts get cost 0 both in the queue and in
                                // _visited, so each round spends a fresh movementRange.
                                _visited[GetOffset(openAttackList[j].x, openAttackList[j].y)] = 0;
                        }
                }

                if (found)
                {
                        if (multiTurnCost < 0 || turns < multiTurnCost)
                        {
                                multiTurnCost = turns;
                                thisTurn.Clear();
                                thisTurn.Add(moveTiles[i]);
                        }
                        else if (turns == multiTurnCost)
                        {
                                thisTurn.Add(moveTiles[i]);
                        }
                }
        }
        return multiTurnCost;
    }

    // Rebuild path
    void FloodFillBuildPath(ref List<Tile> path, int x, int y)
    {
        // Walks the parent links back to the start by recursion and appends on the way out, so
        // path runs from start to target.
        FloodFillPath current = _floodFillPath[GetOffset(x, y)];
        if (current.parentX != x || current.parentY != y)
        {
                FloodFillBuildPath(ref path, current.parentX, current.parentY);
        }
        path.Add(new Tile(x, y));
    }

    /// <summary>
    /// Default occupancy test: returns the owning player of the unit on the tile, or -1 when the
    /// tile is empty.
    /// </summary>
    int DefaultPlayerOnXY(int offset)
    {
        Unit unit = _unitsPositions[offset];
        if (unit != null)
        {
                return unit.GetPlayer();
        }
        return -1;
    }

    /// <summary>
    /// Hands every tile of the previous result back to the AttackTile pool before the list is
    /// reused.
    /// </summary>
    static void FloodFillClearResults(List<AttackTile> results)
    {
        if (results != null)
        {
                for (int i = 0; i < results.Count; ++i)
                {
                        AttackTile.Pool.Return(results[i]);
                }
                results.Clear();
        }
    }

    /// <summary>
    /// Computes a unit's move, attack and skill tiles in one pass. The move fill lists each node,
    /// with its cost, as it leaves the queue; with jump blocking, a node whose own tile cost halved
    /// exceeds maxMoveCost is not listed. Then an attack fill runs from each attack seed, and tiles
    /// the move fill never reached, such as enemy-occupied ones, become attack tiles, each
    /// collecting every firing position that reaches it. When maxSkillCost is 0 or more, a skill
    /// fill also runs from each seed.
    /// </summary>
    public void FloodFill(List<MoveTile> resultsMove, List<AttackTile> resultsAttack, List<AttackTile> resultsSkill, int x, int y, int maxMoveCost,
                          int maxAttackCost, int maxSkillCost, int player, uint flags, GetPlayerOnXY playerOnXY = null)
    {
        _floodFillInfo.Set(maxMoveCost, maxAttackCost, maxSkillCost, flags, player, true);
        FloodFillResetMove(x, y, flags, playerOnXY);

        resultsMove.Clear();
        // Earlier attack and skill tiles go back to the pool before the lists are refilled.
        FloodFillClearResults(resultsAttack);
        FloodFillClearResults(resultsSkill);

        while (_openList.Count > 0)
        {
                FloodFillNode current = _openList[0];

                bool addMove = true;
                if (_floodFillInfo.JumpBlocking)
                {
                        int tileCost = _costs[GetOffset(current.x, current.y)];
                        addMove = maxMoveCost >= tileCost / 2;
                }

                if(addMove)
                    resultsMove.Add(new MoveTile(current.x, current.y, current.cost));
                _openList.RemoveAt(0);

                FloodFillExpandMove(current);
        }

        if(resultsAttack != null)
        {
                for (int i = 0; i < _attackSeedList.Count; ++i)
                {
                        FloodFillResetAttack(_attackSeedList[i].x, _attackSeedList[i].y, _attackSeedList[i].cost);
                        while (_attackOpenList.Count > 0)
                        {
                                FloodFillAttackNode current = _attackOpenList[0];
                                _attackOpenList.RemoveAt(0);

                                // Tiles the unit can walk to are never attack targets, while
                                // enemy-occupied tiles stay unreached by the move fill and so
                                // qualify.
                                if (_visited[GetOffset(current.x, current.y)] < 0)
                                {
                                        // A tile already listed gains another firing position, and
                                        // a new one takes an AttackTile from the pool.
                                        int index = resultsAttack.FindIndex(t => t.x == current.x && t.y == current.y);
                                        if (index >= 0)
                                        {
                                                resultsAttack[index].Add(current.posX, current.posY, current.movementCost);
                                        }
                                        else
                                        {
                                                AttackTile attackTile = AttackTile.Pool.Borrow();
                                                attackTile.Set(current.x,current.y,current.posX,current.posY,current.movementCost);
                                                resultsAttack.Add(attackTile);
                                        }
                                }

                                FloodFillExpandAttack(current, new FloodFillFunc(FloodFillAttack));
                        }

                        if (maxSkillCost >= 0)
                        {
                                FloodFillResetSkill(_attackSeedList[i].x, _attackSeedList[i].y, _attackSeedList[i].cost);
                                while (_skillOpenList.Count > 0)
                                {
                                        FloodFillAttackNode current = _skillOpenList[0];
                                        _skillOpenList.RemoveAt(0);

                                        // Skill tiles are not filtered by reachability, so a skill
                                        // can target the unit's own tile or a tile it could walk
                                        // to.
                                        int index = resultsSkill.FindIndex(t => t.x == current.x && t.y == current.y);
                                        if (index >= 0)
                                        {
                                                resultsSkill[index].Add(current.posX, current.posY, current.movementCost);
                                        }
                                        else
                                        {
                                                AttackTile skillTile = AttackTile.Pool.Borrow();
                                                skillTile.Set(current.x, current.y, current.posX, current.posY, current.movementCost);
                                                resultsSkill.Add(skillTile);
                                        }

                                        FloodFillExpandAttack(current, new FloodFillFunc(FloodFillSkill));
                                }
                        }
                }
        }
    }

    /// <summary>
    /// Calls CheatMoves on every unit and then refreshes the caches.
    /// </summary>
    public void SetCheatMovement()
    {
        for (int i = 0; i < _units.Count; i++)
        {
                _units[i].CheatMoves();
        }

        DirtyUnits();
    }

    /// <summary>
    /// Logs the AI influence map one board row per line, with y going down the lines and x across
    /// each line. Each value is printed with at most one decimal, so 1.0 shows as 1 and 0.5 as 0.5.
    /// Returns the map.
    /// </summary>
    public float[] DrawInfluence()
    {
        float[] influenceMap = _ai.DrawInfluence();

        // Print for now
        string influenceStr = "----------INFLUENCE---------\n";
        for (int i = 0; i < _height; i++)
        {
                for (int j = 0; j < _width; j++)

                {
                        influenceStr += string.Format("{0:0.#}", influenceMap[GetOffset(j, i)]);
                        influenceStr += " ";
                }
                influenceStr += "\n";
        }

        influenceStr += "----------------------------";


        UnityInterface.Log(influenceStr);

        return influenceMap;
    }

    public bool ToggleNoAI()
    {
        _aiEnabled = !_aiEnabled;

        return _aiEnabled;
    }

    /// <summary>
    /// Makes VictoryCondition_DebugWin true, so the next Update ends the match as a win unless a
    /// defeat is found first.
    /// </summary>
    public void DebugWin()
    {
        _debugWin = true;
    }

    // Replay / Logging

    void Replay_Add(JObject action)
    {
        // Actions are appended only while recording. The whole replay file is rewritten after each
        // one, so it always holds every action so far.
        if (_replaying < 0)
        {
                ((JArray)_replay["moves"]).Add(action);
                Utils.SaveJSONDoc(_replay, "replay.json");
        }
    }

    /// <summary>
    /// Records a spawn with the unit's side, tile, level and type, which the "spawn" case of
    /// Replay_NextMove reads back.
    /// </summary>
    void Replay_SpawnUnit(Unit unit)
    {
        Replay_Add(new JObject
                       {
                    ["id"] = "spawn",
                    ["player"] = unit.GetPlayer(),
                    ["x"] = unit.GetX(),
                    ["y"] = unit.GetY(),
                    ["level"] = unit.GetLevel(),
                    ["unit"] = unit.GetUnitType()
                });
    }

    void Replay_EndTurn(int player)
    {
        Replay_Add(new JObject
                       {
                    ["id"] = "endturn",
                    ["player"] = player
                });
    }

    /// <summary>
    /// x1, y1 is the unit's tile before the move, which playback uses to find the unit.
    /// </summary>
    void Replay_Move(Unit unit, int x, int y)
    {
        Replay_Add(new JObject
                       {
                    ["id"] = "move",
                    ["x1"] = unit.GetX(),
                    ["y1"] = unit.GetY(),
                    ["x2"] = x,
                    ["y2"] = y,
                    ["player"] = unit.GetPlayer()
                });
    }

    /// <summary>
    /// x1, y1 is the firing position and x2, y2 is the target's tile. Playback finds the attacker
    /// at x1, y1 and attacks from where it stands.
    /// </summary>
    void Replay_Attack(Unit unit, int posX, int posY, Unit target)
    {
        Replay_Add(new JObject {
                ["id"] = "attack",
                ["x1"] = posX,
                ["y1"] = posY,
                ["x2"] = target.GetX(),
                ["y2"] = target.GetY(),
                ["player"] = unit.GetPlayer()
            });
    }

    /// <summary>
    /// x1, y1 is the stand position and x2, y2 is the skill's target tile.
    /// </summary>
    void Replay_Skill(Unit unit, int posX, int posY, int x, int y)
    {
        Replay_Add(new JObject
                       {
                    ["id"] = "skill",
                    ["x1"] = posX,
                    ["y1"] = posY,
                    ["x2"] = x,
                    ["y2"] = y,
                    ["player"] = unit.GetPlayer()
                });
    }

    /// <summary>
    /// Logs AI output into the replay as a player 2 entry, which playback skips.
    /// </summary>
    public void Replay_AddAILog(string ailog)
    {
        Replay_Add(new JObject
                        {
                    ["id"] = "ailog",
                    ["player"] = 2,
                    ["log"] = ailog
                });
    }

    // Replay
    public void PlayReplay()
    {
        // Only player 1 actions for now
        _replaying = 0;
        // Must run before Load, which checks _replaying to take the mission from the replay. The
        // logic random generator is seeded with the recorded seed, and PopulateMission keeps it
        // instead of choosing a new one.
        _replayUnit = null;

        _replay = Utils.LoadJSONDoc("replay.json");
        Utils.InitRandLogic(Utils.JSONGet(_replay, "seed", 0));
    }

    public void ClearReplay()
    {
        // Returns to recording for the next Load.
        _replaying = -1;
    }

    /// <summary>
    /// Reads the next replay action and schedules it. Player 1 actions, and spawn and endturn
    /// entries of either side, are played; other player 2 entries are skipped because the AI plays
    /// its turn live. Leaving gameplay stops playback, and reaching the end of the moves stops
    /// scheduling.
    /// </summary>
    void Replay_NextMove()
    {
        if (IsInGameplay() == false)
        {
                _replaying = -1;
                _replayMovePending = false;
                return;
        }

        Combat_CheckForDeath();

        var moves = _replay["moves"] as JArray;
        if (_replaying >= 0 && _replaying < moves.Count)
        {
                var move = moves[_replaying] as JObject;
                ++_replaying;

                var player = (int)move["player"];
                var moveId = (string)move["id"];
                bool selectStart = false;

                // player is read from each entry, so a player 2 spawn replays through SpawnUnit
                // under the rules of the side whose turn it is.
                if (player == 1 || moveId == "spawn" || moveId == "endturn")
                {
                        selectStart = true;
                }

                if (selectStart)
                {
                        float initialDelay = 0;
                        switch (moveId)
                        {
                        case "spawn":
                        {
                                initialDelay = 0;
                                // For player 1 a spawn waits half a second, and the first action
                                // of the replay, when _replaying is 1 after the increment above,
                                // waits one more second. AI spawns run without delay.
                                if (player == 1)
                                {
                                        initialDelay += 0.5f;         // Spawns in taking more time
                                        if (_replaying == 1)
                                        {
                                                initialDelay += 1;
                                        }
                                }

                                // A spawn has no completion callback, so the op itself sets
                                // _replayMovePending to continue.
                                _replayMove = new ReplayMove(() => { SpawnUnit((string)move["unit"], (int)move["x"], (int)move["y"], player, (int)move["level"], null); _replayMovePending = true; }, initialDelay);
                                break;
                        }
                        case "endturn":
                                {
                                        // EndTurn passes the turn to the next side. When that is
                                        // an enabled AI, StartNewTurn starts its live turn, and
                                        // the entries it recorded are skipped on the next call.
                                        EndTurn();
                                        _replayUnit = null;
                                        _replayMovePending = true;
                                }
                                break;
                        case "move":
                        {
                                Unit unit = GetUnitAtTile((int)move["x1"], (int)move["y1"]);

                                initialDelay = 0;
                                // The first action of a different player unit selects that unit
                                // and waits 1 second, or 2 seconds as the first replay action.
                                // Later actions of the same unit wait 0.
                                if (unit.GetPlayer() == 1 && unit != _replayUnit)
                                {
                                        _replayUnit = unit;
                                        SelectUnit(unit);
                                        initialDelay = 1;
                                        if (_replaying == 1)
                                        {
                                                initialDelay += 1;
                                        }
                                }

                                // Move, attack and skill pass Replay_NextMove as their completion
                                // callback, so the next action is read when this one finishes.
                                _replayMove = new ReplayMove(() => { Unit_Move(unit, (int)move["x2"], (int)move["y2"], Replay_NextMove); }, initialDelay);
                                break;
                        }
                        case "attack":
                        {
                                Unit unit = GetUnitAtTile((int)move["x1"], (int)move["y1"]);
                                Unit target = GetUnitAtTile((int)move["x2"], (int)move["y2"]);

                                initialDelay = 0;
                                if (unit.GetPlayer() == 1 && unit != _replayUnit)
                                {
                                        _replayUnit = unit;
                                        SelectUnit(unit);
                                        initialDelay = 1;
                                        if (_replaying == 1)
                                        {
                                                initialDelay++;
                                        }
                                }

                                // The attack is made from the unit's current tile. A recorded move
                                // to the firing position comes before it in the replay and has
                                // finished, board entry included, by the time this runs.
                                _replayMove = new ReplayMove(() => { Unit_Attack(unit, target, unit.GetX(), unit.GetY(), Replay_NextMove); }, initialDelay);
                                break;
                        }
                        case "skill":
                        {
                                Unit unit = GetUnitAtTile((int)move["x1"], (int)move["y1"]);

                                initialDelay = 0;
                                if (unit.GetPlayer() == 1 && unit != _replayUnit)
                                {
                                        _replayUnit = unit;
                                        SelectUnit(unit);
                                        initialDelay = 1;
                                        if (_replaying == 1)
                                        {
                                                initialDelay++;
                                        }
                                }

                                _replayMove = new ReplayMove(() => { Unit_Skill(unit, (int)move["x2"], (int)move["y2"], unit.GetX(), unit.GetY(), Replay_NextMove); }, initialDelay);
                                break;
                        }
                        }
                }
                else
                {
                        // Skip the recorded AI actions, the AI plays its turn again by itself
                        while (_replaying < moves.Count)
                        {
                                // Skips the run of player 2 entries that are neither spawn nor
                                // endturn, stopping at the next entry to play. Nothing is
                                // scheduled here; AI_NextMove sets _replayMovePending when the
                                // live AI turn ends.
                                var nextMove = moves[_replaying] as JObject;
                                int nextPlayer = (int)nextMove["player"];
                                string idMove = (string)nextMove["id"];
                                if (nextPlayer != 2 || idMove == "spawn" || idMove == "endturn")
                                {
                                        break;
                                }
                                ++_replaying;
                        }

                        // At the end of the moves playback stops scheduling. _replaying stays at
                        // the end, so later calls play nothing.
                        if (_replaying >= moves.Count)
                        {
                                _replayMovePending = false;
                        }
                }
        }
        else
        {
                _replayMovePending = false;
        }
    }
}
