/*
 * Runs an in-game level editor: it paints terrain tiles and units onto the shared GameBoard,
 * places spawn markers, and reads and writes maps and missions as JSON under the streaming assets
 * folder. Clicks on the board become undoable actions (EditorSpawnTile, EditorSpawnUnit) kept in a
 * list with a cursor, and each action calls back into SpawnTile or SpawnUnit. Placed content lives
 * in two arrays indexed by board offset plus lists of GameObjects used for bulk destruction. Play
 * saves the current map and mission, clears the editor and pushes the game HUD. EndPlay reloads
 * the mission so editing can resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

using Tile = UnityEngine.Vector2Int;


public class EditorHUD : UIScreen
{
	public GameObject DialogPrefab;
	public GameObject UnitNamePrefab;
	public TMP_Dropdown ModeSelect;
	public Button UndoButton;
	public Button RedoButton;
	public TextMeshProUGUI MissionLabel;
	public TextMeshProUGUI MapLabel;
	public Dropdown TerrainDropdown;
	public Dropdown TerrainSubtypeDropdown;
	public Dropdown UnitDropdown;
	public GameObject UnitLevelPanel;
	public InputField UnitLevelInput;
	public InputField SkillLevelInput;
	public TMP_InputField SpawnsInput;
	public TMP_InputField InitialSpawnsInput;
	public TMP_InputField SpawnsAIInput;
	public TMP_InputField InitialSpawnsAIInput;
	public TMP_Dropdown UnitPlayerSelect;
	public TMP_MultiDropdown AIRoleDropdown;
	public TextMeshProUGUI AISpawnList;
	public GameObject DebugMenu;

	/// <summary>
	/// Every terrain GameObject spawned through OnTileSpawned, kept so ClearTerrain can destroy
	/// them all at once.
	/// </summary>
	List<GameObject> _tiles = new List<GameObject>();
	/// <summary>
	/// Holds both unit prefabs and their text labels, so ClearUnits destroys both.
	/// </summary>
	List<GameObject> _enemies = new List<GameObject>();
	string _currentMissionName = "";
	string _currentMapName = "";
	EditMode _editMode = EditMode.Terrain;
	/// <summary>
	/// Each spawn list pairs a tile with its marker label; a second click on the same tile removes
	/// the entry and destroys the label.
	/// </summary>
	List<SpawnTileInfo> _unitSpawns = new List<SpawnTileInfo>();
	List<SpawnTileInfo> _startSpawns = new List<SpawnTileInfo>();
	List<SpawnTileInfo> _aiSpawns = new List<SpawnTileInfo>();
	GameBoard _board;
	JArray _victoryConditions = null;
	string _victoryText = null;
	string _youtubeLink = null;
	string _scene = null;
	string _missionPrintableName = null;
	JObject _tilesJSON = null;
	JObject _mapsJSON = null;
	JObject _unitsJSON = null;
	JObject _missionsJSON = null;
	JObject _aiJSON = null;
	/// <summary>
	/// While true, board clicks go to the game instead of the editor.
	/// </summary>
	bool _playing = false;
	GameObject _editorControls;
	/// <summary>
	/// Indexed by _board.GetOffset(x, y); a null slot means no terrain is recorded there, and
	/// GetMapString writes a default cell for it.
	/// </summary>
	TerrainInfo[] _terrain;
	/// <summary>
	/// Same offset indexing as _terrain; a null slot means no unit, and SaveMission skips it.
	/// </summary>
	UnitInfo[] _units;
	Tile _playerSpawn;
	GameObject _playerSpawnText;
	JObject _aiSpawnList;
	/// <summary>
	/// Zero means unset; SaveMission writes the field only when it is above zero.
	/// </summary>
	float _dialogue_ai_spawn;

	/// <summary>
	/// One painted cell: tile index into tiles.json, variant letter ('?' for all prefabs) and every
	/// GameObject spawned for it.
	/// </summary>
	private class TerrainInfo
	{
		public List<GameObject> Objs;
		public int Index;
		public char Variant;
		public int x, y;

		public TerrainInfo(int index, char variant, int x_, int y_)
		{
			Objs = new List<GameObject>();
			Index = index;
			Variant = variant;
			x = x_;
			y = y_;
		}
	}

	/// <summary>
	/// One placed unit with the settings SaveMission writes out; Objs holds its label and, once
	/// spawned, its prefab.
	/// </summary>
	private class UnitInfo
	{
		public List<GameObject> Objs;
		public string Name;
		public int Level;
		public int SkillLevel;
		public int x, y;
		public int player;
		public JArray aiRoles;
		public string posAffinity;
		public bool target;
		public float delayed;

		public UnitInfo(string name, int level, int skillLevel, int x_, int y_, int player_, JArray aiRoles_, bool target_, string posAffinity_, float delayed_)
		{
			Objs = new List<GameObject>();
			Name = name;
			Level = level;
			SkillLevel = skillLevel;
			x = x_;
			y = y_;
			player = player_;
			aiRoles = aiRoles_;
			target = target_;
			posAffinity = posAffinity_;
			delayed = delayed_;
		}
	}

	struct SpawnTileInfo
	{
		public int x;
		public int y;
		public GameObject go;

		public SpawnTileInfo(int x_, int y_, GameObject go_)
		{
			x = x_;
			y = y_;
			go = go_;
		}
	}

	// Use this for initialization
	void Start()
	{
		// The per-cell arrays are sized from the board, so the board must be set up before they
		// are created below.
		_board = GameBoard.Instance;
		_board.DrawDebugGrid = true;
		_board.LoadEnvironment("proto_level_01");
		// The JSON must be loaded before the dropdowns are filled from it.
		LoadJSON();
		_terrain = new TerrainInfo[_board.GetSize()];
		_units = new UnitInfo[_board.GetSize()];
		PopulateTerrainDropdown();
		PopulateUnitDropdown();
		UndoButton.interactable = false;
		RedoButton.interactable = false;
		TerrainDropdown.gameObject.SetActive(true);
		TerrainSubtypeDropdown.gameObject.SetActive(true);
		UnitDropdown.gameObject.SetActive(false);
		UnitLevelPanel.SetActive(false);
		UnitLevelInput.text = "1";
		SkillLevelInput.text = "1";
		SpawnsInput.text = "1";
		InitialSpawnsInput.text = "6";
		SpawnsAIInput.text = "1";
		InitialSpawnsAIInput.text = "0";

		// Pushing this screen and coloring the mode button come after the controls are set, so the
		// first frame shows terrain mode.
		ScreenManager.Instance.HUDScreen.SetEditorMode();
		_editorControls = transform.Find("EditorControls").gameObject;
		ScreenManager.Instance.Push(this);
		UpdateTerrainButton();
	}

	void LoadJSON()
	{
		_tilesJSON = Utils.LoadTuning("tiles.json");
		_mapsJSON = Utils.LoadTuning("maps.json");
		_unitsJSON = Utils.LoadTuning("units.json");
		_missionsJSON = Utils.LoadTuning("missions.json");
		_aiJSON = Utils.LoadTuning("ai.json");
	}

	void Update()
	{
		// P starts play only when no UI element has focus, so typing a P into an input field does
		// not launch the mission.
		if (EventSystem.current.currentSelectedGameObject == null)
		{
			if (Input.GetKeyUp(KeyCode.P))
			{
				Play();
			}
		}
	}

	public void OnClick(Vector2 mousePosition)
	{
		// In play mode the editor only forwards clicks; the rest edits the tile under the cursor.
		if (_playing)
		{
			_board.OnClick(mousePosition);
		}
		else
		{
			Tile tile;
			if (_board.FindTileClicked(mousePosition, out tile))
			{
				switch (_editMode)
				{
					case EditMode.Terrain:
						int offset = _board.GetOffset(tile.x, tile.y);
						TerrainInfo terrain = _terrain[offset];
						int newTile = TerrainDropdown.value;
						// '?' is written when the first subtype option, <RANDOM>, is chosen;
						// otherwise option n maps to letter 'a' + n - 1, so option 3 gives 'c'.
						char newVariant = '?';
						if (TerrainSubtypeDropdown.value > 0)
						{
							newVariant = (char)('a' + (TerrainSubtypeDropdown.value - 1));
						}
						AddAction(new EditorSpawnTile(this, terrain, tile.x, tile.y, newTile, newVariant));
						break;
					case EditMode.Units:
						int offsetUnit = _board.GetOffset(tile.x, tile.y);
						// The unit currently in this cell, or null, is handed to the action so
						// Undo can restore it.
						UnitInfo unit = _units[offsetUnit];
						int option = UnitDropdown.value;
						// Option 0 is <DELETE>; a null id makes SpawnUnit empty the cell.
						string unitId = option == 0 ? null : UnitDropdown.options[option].text;
						// Convert.ToInt32 throws on text that is not a whole number, so the level
						// fields must hold digits.
						int unitLevel = Convert.ToInt32(UnitLevelInput.text);
						int skillLevel = Convert.ToInt32(SkillLevelInput.text);
						// Dropdown value 0 becomes player 2 (labelled AI), 1 stays 1 (Player) and
						// any other value becomes 0 (Neutral).
						int player = UnitPlayerSelect.value == 0 ? 2 : (UnitPlayerSelect.value == 1 ? 1 : 0);
						JArray aiRoles = new JArray();
						foreach (int value in AIRoleDropdown.values)
						{
							string text = AIRoleDropdown.options[value].text;
							aiRoles.Add(text);
						}

						AddAction(new EditorSpawnUnit(this, unit, tile.x, tile.y, unitId, unitLevel, skillLevel, player, aiRoles, false, null, 0f));
						break;
					// Player spawn is a single tile and is not recorded as an undoable action; the
					// old marker is replaced.
					case EditMode.PlayerSpawn:
						_playerSpawn = new Tile(tile.x, tile.y);
						if (_playerSpawnText != null)
						{
							Destroy(_playerSpawnText);
						}
						_playerSpawnText = SpawnPlayerSpawnText();

						break;
					// The three spawn modes toggle: clicking a marked tile removes its marker,
					// clicking an unmarked tile adds one.
					case EditMode.UnitsSpawn:
						{
							int index = _unitSpawns.FindIndex((t) => t.x == tile.x && t.y == tile.y);
							if (index >= 0)
							{
								Destroy(_unitSpawns[index].go);
								_unitSpawns.RemoveAt(index);
							}
							else
							{
								GameObject go = SpawnUnitSpawnText(tile.x, tile.y);
								_unitSpawns.Add(new SpawnTileInfo(tile.x, tile.y, go));
							}
							break;
						}

					case EditMode.InitialSpawn:
						{
							int index = _startSpawns.FindIndex((t) => t.x == tile.x && t.y == tile.y);
							if (index >= 0)
							{
								Destroy(_startSpawns[index].go);
								_startSpawns.RemoveAt(index);
							}
							else
							{
								GameObject go = SpawnInitialSpawnText(tile.x, tile.y);
								_startSpawns.Add(new SpawnTileInfo(tile.x, tile.y, go));
							}
							break;
						}

					case EditMode.AISpawn:
						{
							int index = _aiSpawns.FindIndex((t) => t.x == tile.x && t.y == tile.y);
							if (index >= 0)
							{
								Destroy(_aiSpawns[index].go);
								_aiSpawns.RemoveAt(index);
							}
							else
							{
								GameObject go = SpawnAISpawnText(tile.x, tile.y);
								_aiSpawns.Add(new SpawnTileInfo(tile.x, tile.y, go));
							}
							break;
						}
				}
			}
		}
	}

	public void Play()
	{
		// Play needs both names, because it saves under them and the HUD loads the mission by
		// name.
		if (String.IsNullOrEmpty(_currentMissionName) || String.IsNullOrEmpty(_currentMapName))
		{
			return;
		}

		SaveMap(_currentMapName);
		SaveMission(_currentMissionName, _currentMapName);
		// Clearing hides the editor's tiles, units and markers before the game draws the mission.
		Clear();
		_playing = true;
		_editorControls.SetActive(false);
		// BoardLogic reloads its JSON so it sees the files that were just saved.
		BoardLogic.Instance.LoadJSON();
		ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, new JObject()
		{
			["mode"] = "debug",
			["mission"] = _currentMissionName,
		});
	}

	public void EndPlay()
	{
		_playing = false;
		_editorControls.SetActive(true);
		DebugMenu.SetActive(false);
		// With no mission name there is nothing to reload, so the editor starts blank.
		if (String.IsNullOrEmpty(_currentMissionName))
		{
			New();
		}
		else
		{
			LoadMission(_currentMissionName);
		}
	}

	#region Override Methods
	public override void OnInit()
	{
	}

	public override void OnPush(object data)
	{
	}

	public override void OnPop()
	{
	}

	public override void OnRefresh()
	{
		// Returning to this screen ends play mode and rebuilds the editor view.
		EndPlay();
	}

	public override bool CanGoBack()
	{
		return false;
	}

	public override void OnBack()
	{
	}

	#endregion Override Methods
	public void New()
	{
		SetCurrentMissionName("");
		SetCurrentMapName("");
		Clear();
		UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "EditorControls/MissionPrintName").SetText("Name: ");
	}

	/// <summary>
	/// Wipes everything placed plus the undo history; the history must go because its actions
	/// reference objects destroyed here.
	/// </summary>
	void Clear()
	{
		ClearTerrain();
		ClearUnits();
		ClearMissionData();
		_actions.Clear();
		_actionsCursor = 0;
		UndoButton.interactable = false;
		RedoButton.interactable = false;
	}

	void ClearTerrain()
	{
		foreach (GameObject tile in _tiles)
		{
			Destroy(tile);
		}
		_tiles.Clear();

		// Only the slots are nulled; the GameObjects were destroyed through _tiles above.
		for (int i = 0; i < _terrain.Length; i++)
		{
			_terrain[i] = null;
		}
	}

	void ClearUnits()
	{
		foreach (GameObject unit in _enemies)
		{
			Destroy(unit);
		}
		_enemies.Clear();

		for (int i = 0; i < _units.Length; i++)
		{
			_units[i] = null;
		}
	}

	void ClearMissionData()
	{
		foreach (SpawnTileInfo t in _startSpawns)
		{
			Destroy(t.go);
		}

		foreach (SpawnTileInfo t in _unitSpawns)
		{
			Destroy(t.go);
		}

		foreach (SpawnTileInfo t in _aiSpawns)
		{
			Destroy(t.go);
		}

		_startSpawns.Clear();
		_unitSpawns.Clear();
		_aiSpawns.Clear();
		_aiSpawnList = null;
		_dialogue_ai_spawn = 0f;
		// Resets the player spawn to tile (0, 0), which SaveMission writes if nothing else is
		// chosen.
		_playerSpawn = new Tile(0, 0);
		if (_playerSpawnText != null)
		{
			Destroy(_playerSpawnText);
			_playerSpawnText = null;
		}

		_victoryConditions = null;
		_victoryText = null;
		_youtubeLink = null;
		_missionPrintableName = null;
	}

	public void OnLoadMissionButton()
	{
		GameObject dlgObj = Instantiate(DialogPrefab);
		List<string> missions = GetMissions();
		dlgObj.GetComponent<Dialog>().Show("Load Mission", "Enter the name of the mission to load", missions, OnLoadMission);
	}

	private void OnLoadMission(Dialog dlg)
	{
		// Reloading from disk first means the lookup sees missions saved since the editor started.
		LoadJSON();
		string missionName = dlg.GetInputText();
		// Unknown names are ignored and leave the current state untouched.
		if (_missionsJSON["Missions"][missionName] != null)
		{
			SetCurrentMissionName(missionName);
			LoadMission(missionName);
		}
	}

	private List<string> GetMissions()
	{
		List<string> missions = new List<string>();

		foreach (JProperty missionProp in ((JObject)_missionsJSON["Missions"]).Properties())
		{
			missions.Add(missionProp.Name);
		}

		return missions;
	}

	/// <summary>
	/// Loads the map first, which clears terrain and the undo history, then rebuilds units and
	/// markers from the mission entry. The units, spawns, initialSpawns, playerSpawn, unitSpawn and
	/// startSpawn fields are cast directly and must exist; the others fall back to defaults.
	/// </summary>
	private void LoadMission(string missionName)
	{
		JObject mission = (JObject)_missionsJSON["Missions"][missionName];
		LoadMap((string)mission["map"]);
		ClearUnits();
		ClearMissionData();
		JArray units = (JArray)mission["units"];

		for (int i = 0; i < units.Count; i++)
		{
			JObject unit = (JObject)units[i];
			JObject stats = (JObject)unit["stats"];
			string unitId = (string)unit["id"];
			int x = (int)unit["x"];
			int y = (int)unit["y"];
			int level = (int)unit["level"];
			// SaveMission leaves the skill level out when it equals the level.
			int skillLevel = Utils.JSONGet(unit, "skillLevel", level);
			// Player defaults to 2, matching SaveMission, which omits the field for player 2.
			int player = Utils.JSONGet(unit, "player", 2);
			JArray aiRoles = unit["ai"] as JArray;
			bool target = Utils.JSONGet(unit, "target", false);
			string posAffinity = Utils.JSONGet(unit, "affinity", "");
			float delayed = Utils.JSONGet(unit, "delayed", 0f);
			SpawnUnit(unitId, x, y, level, skillLevel, player, aiRoles, target, posAffinity, delayed);
		}

		int spawns = (int)mission["spawns"];
		SpawnsInput.text = spawns.ToString();
		// A mission without spawns_ai uses the spawns value for it.
		int spawns_ai = Utils.JSONGet(mission, "spawns_ai", spawns);
		SpawnsAIInput.text = spawns_ai.ToString();
		_dialogue_ai_spawn = Utils.JSONGet(mission, "dialogue_ai_spawn", 0f);
		_aiSpawnList = mission["spawn_ai_list"] as JObject;
		// The AI spawn list is only shown and carried through to SaveMission; the editor has no
		// control to change it.
		if (_aiSpawnList != null && _aiSpawnList.Count > 0)
		{
			string text = "AI can spawn:\n";
			foreach (KeyValuePair<string, JToken> kvp in _aiSpawnList)
			{
				JObject unitData = (JObject)kvp.Value;
				int unitLevel = Utils.JSONGet(unitData, "level", 1);
				JArray unitAI = unitData["ai"] as JArray;
				text += "- " + kvp.Key + ": " + unitLevel + " " + GetAIRolesString(unitAI) + "\n";
			}
			AISpawnList.SetText(text);
		}
		else
		{
			AISpawnList.SetText("AI won't spawn");
		}

		int initialSpawns = (int)mission["initialSpawns"];
		InitialSpawnsInput.text = initialSpawns.ToString();
		int initialSpawns_ai = Utils.JSONGet(mission, "initialSpawns_ai", 0);
		InitialSpawnsAIInput.text = initialSpawns_ai.ToString();

		// Coordinates are stored as one string: a two-character x at index 0 and a two-character y
		// at index 2.
		string playerSpawn = (string)mission["playerSpawn"];
		_playerSpawn.x = Utils.BCD2Num(playerSpawn, 0);
		_playerSpawn.y = Utils.BCD2Num(playerSpawn, 2);

		_playerSpawnText = SpawnPlayerSpawnText();

		JArray unitSpawn = (JArray)mission["unitSpawn"];
		for (int i = 0; i < unitSpawn.Count; i++)
		{
			string s = (string)unitSpawn[i];
			int x = Utils.BCD2Num(s, 0);
			int y = Utils.BCD2Num(s, 2);
			GameObject go = SpawnUnitSpawnText(x, y);
			_unitSpawns.Add(new SpawnTileInfo(x, y, go));
		}

		JArray aiSpawn = mission["aiSpawn"] as JArray;
		if (aiSpawn != null)
		{
			for (int i = 0; i < aiSpawn.Count; i++)
			{
				string s = (string)aiSpawn[i];
				int x = Utils.BCD2Num(s, 0);
				int y = Utils.BCD2Num(s, 2);
				GameObject go = SpawnAISpawnText(x, y);
				_aiSpawns.Add(new SpawnTileInfo(x, y, go));
			}
		}

		JArray startSpawn = (JArray)mission["startSpawn"];
		for (int i = 0; i < startSpawn.Count; i++)
		{
			string s = (string)startSpawn[i];
			int x = Utils.BCD2Num(s, 0);
			int y = Utils.BCD2Num(s, 2);
			GameObject go = SpawnInitialSpawnText(x, y);
			_startSpawns.Add(new SpawnTileInfo(x, y, go));
		}

		_victoryConditions = mission["victory"] as JArray;
		if (mission["victory_text"] != null)
		{
			_victoryText = (string)mission["victory_text"];
		}
		if (mission["youtube"] != null)
		{
			_youtubeLink = (string)mission["youtube"];
		}
		// A missing scene leaves null here, and SaveMission then writes its default scene.
		_scene = (string)mission["scene"];
		if (mission["name"] != null)
		{
			_missionPrintableName = (string)mission["name"];
		}
		UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "EditorControls/MissionPrintName").SetText("Name: " + (_missionPrintableName != null ? _missionPrintableName : ""));
	}

	public void OnLoadMapButton()
	{
		GameObject dlgObj = Instantiate(DialogPrefab);
		List<string> maps = GetMaps();
		dlgObj.GetComponent<Dialog>().Show("Load Map", "Enter the name of the map to load", maps, OnLoadMap);
	}

	/// <summary>
	/// The name is checked against the maps already in memory, then the file is reloaded before
	/// loading the map.
	/// </summary>
	private void OnLoadMap(Dialog dlg)
	{
		string mapName = dlg.GetInputText();
		if (_mapsJSON["Maps"][mapName] != null)
		{
			LoadJSON();
			LoadMap(mapName);
		}
	}

	private List<string> GetMaps()
	{
		List<string> maps = new List<string>();

		foreach (JProperty mapProp in ((JObject)_mapsJSON["Maps"]).Properties())
		{
			maps.Add(mapProp.Name);
		}

		return maps;
	}

	/// <summary>
	/// The map string holds three characters per cell in x-major order: a two-character tile index
	/// read by BCD2Num, then the variant letter. A 4x3 board, for example, needs 36 characters, and
	/// cell (1, 2) starts at offset (1 * 3 + 2) * 3 = 15.
	/// </summary>
	private void LoadMap(string mapName)
	{
		ClearTerrain();
		// Stored actions point at the board before the load, so the undo history goes too.
		_actions.Clear();
		_actionsCursor = 0;
		UndoButton.interactable = false;
		RedoButton.interactable = false;
		SetCurrentMapName(mapName);
		string mapString = (string)_mapsJSON["Maps"][mapName];
		// A stored map whose length does not match the current board size fails this assert.
		Utils.Assert(mapString.Length == _board.GetSize() * 3);
		int offset = 0;
		int tileNum = 0;
		for (int i = 0; i < _board.Width; i++)
		{
			for (int j = 0; j < _board.Height; j++)
			{
				int tile = Utils.BCD2Num(mapString, offset);
				char variant = mapString[offset + 2];
				TerrainInfo terrain = SpawnTile(tile, variant, i, j);
				offset += 3;
				tileNum++;
			}
		}
	}

	public void OnSaveMapButton()
	{
		GameObject dlgObj = Instantiate(DialogPrefab);
		dlgObj.GetComponent<Dialog>().Show("Save Map", "Enter the name of the map to save", _currentMapName, OnSaveMap);
	}

	private void OnSaveMap(Dialog dlg)
	{
		string mapName = dlg.GetInputText();
		if (mapName != "")
		{
			SaveMap(mapName);
		}
	}

	/// <summary>
	/// Also becomes the current map name, so later Play and mission saves use it.
	/// </summary>
	void SaveMap(string mapName)
	{
		string mapString = GetMapString();
		_mapsJSON["Maps"][mapName] = mapString;
		SaveJSON(_mapsJSON, "maps.json");
		SetCurrentMapName(mapName);
	}

	/// <summary>
	/// Walks the cells in the same x-then-y order LoadMap reads, so a saved string loads back to
	/// the same cells.
	/// </summary>
	public string GetMapString()
	{
		string mapString = "";

		for (int i = 0; i < _board.Width; i++)
		{
			for (int j = 0; j < _board.Height; j++)
			{
				int offset = _board.GetOffset(i, j);
				TerrainInfo terrain = _terrain[offset];
				if (terrain == null)
				{
					// Cells never painted are saved as tile 0 with variant 'a'.
					mapString += "00a";
				}
				else
				{
					// A stored TerrainInfo must sit in the slot for its own coordinates.
					Utils.Assert(terrain.x == i && terrain.y == j);
					mapString += Utils.Num2BCD(terrain.Index);
					mapString += terrain.Variant;
				}
			}
		}

		Utils.Assert(mapString.Length == _board.GetSize() * 3);

		return mapString;
	}

	public void OnSaveMissionButton()
	{
		GameObject dlgObj = Instantiate(DialogPrefab);
		dlgObj.GetComponent<Dialog>().Show("Save Mission", "Enter the name of the mission to save", _currentMissionName, OnSaveMission);
	}

	private void OnSaveMission(Dialog dlg)
	{
		string missionName = dlg.GetInputText();
		if (missionName != "")
		{
			// With no current map the map is saved under the mission's name, so a new mission gets
			// a map of its own.
			string mapName = String.IsNullOrEmpty(_currentMapName) ? missionName : _currentMapName;
			SaveMap(mapName);
			SaveMission(missionName, mapName);
		}
	}

	/// <summary>
	/// Builds the mission entry from the editor state and replaces any entry with the same name in
	/// missions.json. Optional fields are written only when they differ from the defaults
	/// LoadMission assumes, which keeps the saved files small.
	/// </summary>
	void SaveMission(string missionName, string mapName)
	{
		SetCurrentMissionName(missionName);
		SetCurrentMapName(mapName);
		JObject missionJSON = new JObject();
		missionJSON["map"] = mapName;
		missionJSON["scene"] = _scene != null ? _scene : "proto_level_01";
		JArray units = new JArray();
		missionJSON["units"] = units;

		// Units are written in board-offset order, not in the order they were placed.
		for (int i = 0; i < _units.Length; i++)
		{
			UnitInfo unit = _units[i];
			if (unit != null)
			{
				JObject unitJSON = new JObject();
				unitJSON["id"] = unit.Name;
				unitJSON["x"] = unit.x;
				unitJSON["y"] = unit.y;
				unitJSON["level"] = unit.Level;

				// Skill level is written only when it differs from the level; LoadMission reads
				// the level when it is absent.
				if (unit.SkillLevel != unit.Level) {
					unitJSON["skillLevel"] = unit.SkillLevel;
				}

				if (unit.player != 2)
				{
					unitJSON["player"] = unit.player;
				}

				if (unit.aiRoles != null && unit.aiRoles.Count > 0)
				{
					// The roles are copied into a new array instead of reusing the unit's own.
					unitJSON["ai"] = new JArray(unit.aiRoles);
				}

				if (unit.delayed > 0f)
				{
					unitJSON["delayed"] = unit.delayed;
				}

				if (unit.target)
				{
					unitJSON["target"] = true;
				}

				if (!String.IsNullOrEmpty(unit.posAffinity))
				{
					unitJSON["affinity"] = unit.posAffinity;
				}

				units.Add(unitJSON);
			}
		}

		// These four input fields must hold whole numbers or Convert.ToInt32 throws and nothing is
		// saved.
		missionJSON["spawns"] = Convert.ToInt32(SpawnsInput.text);
		missionJSON["spawns_ai"] = Convert.ToInt32(SpawnsAIInput.text);
		missionJSON["initialSpawns"] = Convert.ToInt32(InitialSpawnsInput.text);
		missionJSON["initialSpawns_ai"] = Convert.ToInt32(InitialSpawnsAIInput.text);

		if (_aiSpawnList != null && _aiSpawnList.Count > 0)
		{
			missionJSON["spawn_ai_list"] = new JObject(_aiSpawnList);
		}

		if (_dialogue_ai_spawn > 0)
		{
			missionJSON["dialogue_ai_spawn"] = _dialogue_ai_spawn;
		}

		missionJSON["playerSpawn"] = Utils.Num2BCD(_playerSpawn.x) + Utils.Num2BCD(_playerSpawn.y);

		// Each spawn marker becomes a string of the two-character x followed by the two-character
		// y, the form LoadMission reads back.
		JArray unitSpawn = new JArray();
		foreach (SpawnTileInfo t in _unitSpawns)
		{
			unitSpawn.Add(Utils.Num2BCD(t.x) + Utils.Num2BCD(t.y));
		}
		missionJSON["unitSpawn"] = unitSpawn;

		JArray aiSpawn = new JArray();
		foreach (SpawnTileInfo t in _aiSpawns)
		{
			aiSpawn.Add(Utils.Num2BCD(t.x) + Utils.Num2BCD(t.y));
		}
		missionJSON["aiSpawn"] = aiSpawn;

		JArray startSpawn = new JArray();
		foreach (SpawnTileInfo t in _startSpawns)
		{
			startSpawn.Add(Utils.Num2BCD(t.x) + Utils.Num2BCD(t.y));
		}
		missionJSON["startSpawn"] = startSpawn;

		if (_victoryConditions != null)
		{
			missionJSON["victory"] = _victoryConditions;
		}

		if (_victoryText != null)
		{
			missionJSON["victory_text"] = _victoryText;
		}

		if (_youtubeLink != null)
		{
			missionJSON["youtube"] = _youtubeLink;
		}

		if (_missionPrintableName != null)
		{
			missionJSON["name"] = _missionPrintableName;
		}

		_missionsJSON["Missions"][missionName] = missionJSON;
		SaveJSON(_missionsJSON, "missions.json");
	}

	/// <summary>
	/// Creates the TerrainInfo at once, but it only enters _terrain when OnTileSpawned runs from
	/// the spawn callback. Variant '?' walks the whole prefab list, spawning each non-empty entry;
	/// a letter picks one entry, so 'c' uses index 2. An empty prefab name records the cell without
	/// spawning anything.
	/// </summary>
	TerrainInfo SpawnTile(int tile, char variant, int x, int y)
	{
		JArray prefabs = (JArray)((JObject)_tilesJSON["Tiles"][tile])["prefab"];
		TerrainInfo terrain = new TerrainInfo(tile, variant, x, y);
		if (variant == '?')
		{
			for (int i = 0; i < prefabs.Count; i++)
			{
				string prefab = (string)prefabs[i];
				if (prefab != "")
				{
					UnityInterface.SpawnPrefab(prefab, x, y, 0f, 0f, delegate (object obj)
					{
						OnTileSpawned(terrain, obj);
					});
				}
				else
				{
					OnTileSpawned(terrain, null);
				}
			}
		}
		else
		{
			int subTile = variant - 'a';
			string prefab = (string)prefabs[subTile];
			if (prefab != "")
			{
				UnityInterface.SpawnPrefab(prefab, x, y, 0f, 0f, delegate (object obj)
				{
					OnTileSpawned(terrain, obj);
				});
			}
			else
			{
				OnTileSpawned(terrain, null);
			}
		}

		return terrain;
	}

	/// <summary>
	/// Used by Undo when a cell had no terrain before the action; only the slot is emptied.
	/// </summary>
	void ClearTile(int x, int y)
	{
		int offset = _board.GetOffset(x, y);
		_terrain[offset] = null;
	}

	/// <summary>
	/// Writes the terrain into its slot once per spawned or empty prefab; repeats overwrite with
	/// the same object.
	/// </summary>
	void OnTileSpawned(TerrainInfo terrain, object obj)
	{
		int offset = _board.GetOffset(terrain.x, terrain.y);
		_terrain[offset] = terrain;
		if (obj != null)
		{
			GameObject objGO = (GameObject)obj;
			terrain.Objs.Add(objGO);
			_tiles.Add(objGO);
		}
	}

	/// <summary>
	/// Turns the tile into a screen position through the main camera, then adds offsets in screen
	/// units; the label is parented to this HUD so it sits in the UI.
	/// </summary>
	GameObject SpawnTextAt(string text, Color color, int x, int y, float offsetX = 0f, float offsetY = 0f)
	{
		Vector3 location3d = _board.Tile2World(x, y);
		Vector3 location2d = Camera.main.WorldToScreenPoint(location3d);
		location2d.x += offsetX;
		location2d.y += offsetY;
		GameObject go = Instantiate(UnitNamePrefab, location2d, Quaternion.identity, transform);
		TextMeshProUGUI tmp = go.GetComponent<TextMeshProUGUI>();
		tmp.SetText(text);
		tmp.color = color;

		return go;
	}

	GameObject SpawnPlayerSpawnText()
	{
		// The player marker sits 20 units above the tile and the start marker 20 below, so both
		// stay readable when they share a tile.
		return SpawnTextAt("PLAYER", Color.red, _playerSpawn.x, _playerSpawn.y, 0f, 20f);
	}

	GameObject SpawnAISpawnText(int x, int y)
	{
		return SpawnTextAt("AI_UNIT", Color.yellow, x, y);
	}

	GameObject SpawnUnitSpawnText(int x, int y)
	{
		return SpawnTextAt("UNIT", Color.yellow, x, y);
	}

	GameObject SpawnInitialSpawnText(int x, int y)
	{
		return SpawnTextAt("START", Color.red, x, y, 0f, -20f);
	}

	/// <summary>
	/// Joins the first three letters of each role with commas; a role shorter than three characters
	/// makes Substring throw.
	/// </summary>
	string GetAIRolesString(JArray aiRoles)
	{
		string str = "";
		if (aiRoles != null && aiRoles.Count > 0)
		{
			for (int i = 0; i < aiRoles.Count; i++)
			{
				if (i > 0)
				{
					str += ",";
				}

				string role = (string)aiRoles[i];
				str += role.Substring(0, 3);
			}
		}
		return str;
	}

	/// <summary>
	/// A null id empties the cell and returns null; this is how deletion works. Otherwise the label
	/// is created at once and stored in Objs, while the prefab and the _units slot are filled by
	/// OnUnitSpawned when the spawn completes. For example, level 3, skill 2, player 2 with no
	/// roles gives the label "L:3 S:2", then "AI", on separate lines.
	/// </summary>
	UnitInfo SpawnUnit(string unitId, int x, int y, int level, int skillLevel, int player, JArray aiRoles, bool target, string posAffinity, float delayed)
	{
		if (unitId == null)
		{
			_units[_board.GetOffset(x, y)] = null;
			return null;
		}
		string prefab = (string)((JObject)_unitsJSON["Units"][unitId])["prefab"];
		UnitInfo unit = new UnitInfo(unitId, level, skillLevel, x, y, player, aiRoles, target, posAffinity, delayed);
		string playerStr = player == 2 ? "AI" : (player == 1 ? "Player" : "Neutral");
		string str = "L:" + level + " S:" + skillLevel + "\n" + playerStr + "\n";
		str += GetAIRolesString(aiRoles);
		if (target)
		{
			str += "\nTARGET";
		}

		if (!String.IsNullOrEmpty(posAffinity))
		{
			str += "\n" + posAffinity;
		}

		GameObject go = SpawnTextAt(str, Color.white, x, y, 0f, 30f);
		unit.Objs.Add(go);
		_enemies.Add(go);

		// Player 1 units face -90 degrees and all others 90.
		UnityInterface.SpawnPrefab(prefab, x, y, 0f, player == 1 ? -90 : 90, delegate (object obj)
		{
			OnUnitSpawned(unit, obj);
		});
		return unit;
	}

	void OnUnitSpawned(UnitInfo unit, object obj)
	{
		unit.Objs.Add((GameObject)obj);
		// The slot is set only here, after the prefab exists, so a spawn that never calls back
		// leaves the cell empty.
		_units[_board.GetOffset(unit.x, unit.y)] = unit;
		_enemies.Add((GameObject)obj);
	}

	void SetCurrentMissionName(string missionName)
	{
		_currentMissionName = missionName;
		MissionLabel.text = missionName;
	}

	void SetCurrentMapName(string mapName)
	{
		_currentMapName = mapName;
		MapLabel.text = mapName;
	}

	public void ToggleGrid()
	{
		_board.DrawDebugGrid = !_board.DrawDebugGrid;
	}

	void EnableTerrainMode(bool enable)
	{
		TerrainDropdown.gameObject.SetActive(enable);
		TerrainSubtypeDropdown.gameObject.SetActive(enable);
	}

	void EnableUnitMode(bool enable)
	{
		UnitDropdown.gameObject.SetActive(enable);
		UnitLevelPanel.SetActive(enable);
	}

	/// <summary>
	/// Hides both option panels, then shows the one for the chosen mode. Dropdown values 0 to 5
	/// match the EditMode values; any other value keeps the old mode with both panels hidden.
	/// </summary>
	public void OnTerrainButtonClick()
	{
		EnableTerrainMode(false);
		EnableUnitMode(false);
		switch (ModeSelect.value)
		{
			case 0:
				_editMode = EditMode.Terrain;
				EnableTerrainMode(true);
				break;

			case 1:
				_editMode = EditMode.Units;
				EnableUnitMode(true);
				break;

			case 2:
				_editMode = EditMode.PlayerSpawn;
				break;

			case 3:
				_editMode = EditMode.UnitsSpawn;
				break;

			case 4:
				_editMode = EditMode.InitialSpawn;
				break;

			case 5:
				_editMode = EditMode.AISpawn;
				break;
		}

		UpdateTerrainButton();
	}

	private void UpdateTerrainButton()
	{
		// ColorBlock is a struct, so it is edited as a copy and assigned back.
		ColorBlock colorBlock = ModeSelect.colors;
		switch (_editMode)
		{
			case EditMode.Terrain:
				colorBlock.normalColor = Color.green;
				colorBlock.highlightedColor = Color.green;
				break;

			case EditMode.Units:
				colorBlock.normalColor = Color.cyan;
				colorBlock.highlightedColor = Color.cyan;
				break;

			default:
				colorBlock.normalColor = Color.white;
				colorBlock.highlightedColor = Color.white;
				break;
		}
		ModeSelect.colors = colorBlock;
	}

	void PopulateTerrainDropdown()
	{
		TerrainDropdown.ClearOptions();

		List<string> options = new List<string>();
		foreach (JToken tileJSON in ((JArray)_tilesJSON["Tiles"]))
		{
			string tileName = (string)((JObject)tileJSON)["name"];
			options.Add(tileName);
		}

		TerrainDropdown.AddOptions(options);
		// Changing the terrain type rebuilds the subtype list, so option indexes always match the
		// selected tile's prefab array.
		TerrainDropdown.onValueChanged.AddListener(PopulateSubterrainDropdown);
		TerrainDropdown.value = 0;
		PopulateSubterrainDropdown(0);
	}

	/// <summary>
	/// Option 0 is &lt;RANDOM&gt; and option n is prefab n - 1; selecting 1 by default means the
	/// first prefab, variant 'a'.
	/// </summary>
	void PopulateSubterrainDropdown(int terrain)
	{
		TerrainSubtypeDropdown.ClearOptions();
		List<string> subTerrains = new List<string>();
		subTerrains.Add("<RANDOM>");
		foreach (JToken prefab in (JArray)((JObject)_tilesJSON["Tiles"][terrain])["prefab"])
		{
			string prefabName = (string)prefab;
			if (prefabName == "")
			{
				subTerrains.Add("<EMPTY>");
			}
			else
			{
				subTerrains.Add(prefabName);
			}
		}

		TerrainSubtypeDropdown.AddOptions(subTerrains);
		TerrainSubtypeDropdown.value = 1;
	}

	void PopulateUnitDropdown()
	{
		UnitDropdown.ClearOptions();

		List<string> options = new List<string>();
		// Option 0 is <DELETE>, which OnClick turns into a null unit id.
		options.Add("<DELETE>");

		foreach (JProperty unitProp in ((JObject)_unitsJSON["Units"]).Properties())
		{
			options.Add(unitProp.Name);
		}

		UnitDropdown.AddOptions(options);

		AIRoleDropdown.ClearOptions();

		foreach (KeyValuePair<string, JToken> kvp in (JObject)_aiJSON["Roles"])
		{
			AIRoleDropdown.AddOption(kvp.Key);
		}
	}

	/// <summary>
	/// Rebuilds objects with their keys sorted by name and recurses into values; arrays keep their
	/// element order but have each element replaced in place. The result gives a stable key order
	/// in saved files.
	/// </summary>
	private JToken Sorted(JToken json)
	{
		JObject jobject = json as JObject;
		if (jobject != null)
		{
			List<JProperty> properties = new List<JProperty>(jobject.Properties());
			properties.Sort((JProperty a, JProperty b) => a.Name.CompareTo(b.Name));
			JObject sortedObject = new JObject();
			foreach (JProperty jproperty in properties)
			{
				sortedObject.Add(jproperty.Name, Sorted(jproperty.Value));
			}
			return sortedObject;
		}
		JArray jarray = json as JArray;
		if (jarray != null)
		{
			for (int i = 0; i < jarray.Count; i++)
			{
				jarray[i] = Sorted(jarray[i]);
			}
			return jarray;
		}
		return json;
	}

	/// <summary>
	/// Overwrites the whole file with indented, key-sorted JSON. A read-only file or any exception
	/// is logged and the file is left as it was, so callers cannot tell whether the save succeeded.
	/// </summary>
	void SaveJSON(JObject json, string fname)
	{
		try
		{
			string fullFileName = Path.Combine(Application.streamingAssetsPath, "JSON", fname);
			FileInfo fileInfo = new FileInfo(fullFileName);
			if (fileInfo.IsReadOnly)
			{
				Debug.LogErrorFormat("Error: {0} is read-only. Check it out in Perforce", fname);
			}
			else
			{
				using (StreamWriter sw = File.CreateText(fullFileName))
				using (JsonWriter writer = new JsonTextWriter(sw))
				{
					writer.Formatting = Formatting.Indented;
					Sorted(json).WriteTo(writer);
				}
			}
		}
		catch (Exception e)
		{
			Debug.LogErrorFormat("Error writing {0}: {1}", fname, e.ToString());
		}
	}

	/// <summary>
	/// _actionsCursor counts applied actions; undoing steps back one and leaves the action in the
	/// list for Redo.
	/// </summary>
	public void Undo()
	{
		if (_actionsCursor > 0 && _actions.Count >= _actionsCursor)
		{
			_actions[_actionsCursor - 1].Undo();
			_actionsCursor--;
			UndoButton.interactable = _actionsCursor > 0 && _actions.Count >= _actionsCursor;
			RedoButton.interactable = true;
		}
	}

	public void Redo()
	{
		// Actions at and after the cursor are undone ones waiting to be redone.
		if (_actionsCursor < _actions.Count)
		{
			_actions[_actionsCursor].Do();
			_actionsCursor++;
			UndoButton.interactable = true;
			RedoButton.interactable = _actionsCursor < _actions.Count;
		}
	}

	/// <summary>
	/// A new action discards the redo tail first. With five actions and the cursor at 3 after two
	/// undos, entries 3 and 4 are removed, the new action becomes entry 3 and the cursor moves to
	/// 4.
	/// </summary>
	void AddAction(IEditorAction action)
	{
		if (_actionsCursor < _actions.Count)
		{
			_actions.RemoveRange(_actionsCursor, _actions.Count - _actionsCursor);
		}

		_actions.Add(action);
		_actionsCursor++;
		// The action is applied after it is recorded, so it enters the history even if Do fails
		// partway.
		action.Do();
		UndoButton.interactable = true;
		RedoButton.interactable = false;
	}

	private interface IEditorAction
	{
		void Do();
		void Undo();
	}

	List<IEditorAction> _actions = new List<IEditorAction>();
	int _actionsCursor;

	/// <summary>
	/// Replaces the terrain of one cell and can put back what was there before.
	/// </summary>
	private class EditorSpawnTile : IEditorAction
	{
		private EditorHUD _editor;
		private TerrainInfo _oldTerrain;
		private TerrainInfo _newTerrain;
		private int _x, _y;
		private int _tile;
		private char _variant;

		public EditorSpawnTile(EditorHUD editor, TerrainInfo terrain, int x, int y, int tile, char variant)
		{
			_editor = editor;
			// The TerrainInfo found in the cell at click time, or null if the cell was empty.
			_oldTerrain = terrain;
			_x = x;
			_y = y;
			_tile = tile;
			_variant = variant;
		}

		public void Do()
		{
			if (_oldTerrain != null)
			{
				foreach (GameObject go in _oldTerrain.Objs)
				{
					Destroy(go);
				}
			}
			_newTerrain = _editor.SpawnTile(_tile, _variant, _x, _y);
		}

		public void Undo()
		{
			if (_newTerrain != null)
			{
				foreach (GameObject go in _newTerrain.Objs)
				{
					Destroy(go);
				}
			}

			if (_oldTerrain != null)
			{
				// The restored terrain is a new TerrainInfo with new GameObjects; keeping it here
				// lets a later redo destroy those objects rather than the ones already destroyed.
				_oldTerrain = _editor.SpawnTile(_oldTerrain.Index, _oldTerrain.Variant, _oldTerrain.x, _oldTerrain.y);
			}
			else
			{
				// With no prior terrain the cell is just emptied; the new tile's objects were
				// destroyed above.
				_editor.ClearTile(_x, _y);
			}
		}
	}

	/// <summary>
	/// Places, replaces or deletes the unit in one cell and can restore the previous one.
	/// </summary>
	private class EditorSpawnUnit : IEditorAction
	{
		private EditorHUD _editor;
		private UnitInfo _oldUnit;
		private UnitInfo _newUnit;
		private int _x, _y;
		private string _unitId;
		private int _level;
		private int _skillLevel;
		private int _player;
		private JArray _aiRoles;
		private bool _target;
		private string _posAffinity;
		private float _delayed;

		public EditorSpawnUnit(EditorHUD editor, UnitInfo unit, int x, int y, string unitId, int level, int skillLevel, int player, JArray aiRoles, bool target, string posAffinity, float delayed)
		{
			_editor = editor;
			_oldUnit = unit;
			_x = x;
			_y = y;
			_level = level;
			_skillLevel = skillLevel;
			_unitId = unitId;
			_player = player;
			_aiRoles = aiRoles;
			_target = target;
			_posAffinity = posAffinity;
			_delayed = delayed;
		}

		public void Do()
		{
			if (_oldUnit != null)
			{
				foreach (GameObject go in _oldUnit.Objs)
				{
					Destroy(go);
				}
			}
			_newUnit = _editor.SpawnUnit(_unitId, _x, _y, _level, _skillLevel, _player, _aiRoles, _target, _posAffinity, _delayed);
		}

		public void Undo()
		{
			if (_newUnit != null)
			{
				foreach (GameObject go in _newUnit.Objs)
				{
					Destroy(go);
				}
			}

			if (_oldUnit != null)
			{
				// As with tiles, the respawned unit replaces _oldUnit so a redo destroys its
				// current GameObjects.
				_oldUnit = _editor.SpawnUnit(_oldUnit.Name, _oldUnit.x, _oldUnit.y, _oldUnit.Level, _oldUnit.SkillLevel, _oldUnit.player, _oldUnit.aiRoles, _oldUnit.target, _oldUnit.posAffinity, _oldUnit.delayed);
			}
			else
			{
				// A null id makes SpawnUnit clear the cell; the other arguments are not used then.
				_editor.SpawnUnit(null, _x, _y, 1, 1, 2, null, false, null, 0f);
			}
		}
	}

	/// <summary>
	/// Values match the ModeSelect dropdown indexes that OnTerrainButtonClick maps to these modes.
	/// </summary>
	private enum EditMode
	{
		Terrain = 0,
		Units = 1,
		PlayerSpawn = 2,
		UnitsSpawn = 3,
		InitialSpawn = 4,
		AISpawn = 5,
	}

	private enum SelectMode
	{
		UnitTerrain,
	}
}
