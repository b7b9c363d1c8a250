/*
 * Exercises the dev-build tools through the host commands that GameTest sends, and checks the
 * results against the save read back from disk, the screen stack and the board. Most tests boot a
 * saved player on Home, open the debug menu with F1 and press its buttons by label. Button finds a
 * button's path in the output of the show command, so a label must match exactly.
 * StartFirstDebugMission is shared by the mission, replay, environment and crash tests, and leaves
 * the first mission of the debug list running. Several tests depend on the replay file that a
 * played mission writes into the test's save folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The developer tools of a dev build: debug menu, mission list, replay, editor, crash screen.</summary>
public class DevToolsTests : GameTest
{
	// The tutorial state is static: each test starts from a fresh one.

	/// <summary>The path of the debug menu button whose label `show` lists at "<path>/Text".</summary>
	string Button(string label)
	{
		// Each line of the show output is trimmed, and the first line under DebugMenu/ that ends
		// in "/Text: " plus this label is taken. First throws when no button shows the label, so a
		// renamed label fails the test here.
		var line = Run("show").Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("DebugMenu/") && l.EndsWith("/Text: " + label));
		// Cuts the "/Text: label" suffix to leave the button's own path. For example,
		// "DebugMenu/B3/Text: Missions" with label Missions gives "DebugMenu/B3".
		return line.Substring(0, line.Length - ("/Text: " + label).Length);
	}

	/// <summary>
	/// Looks the path up again on every press, so it follows buttons that appear or move between
	/// presses.
	/// </summary>
	void Press(string label) => Run("press " + Button(label));

	/// <summary>
	/// Evaluated on each access, so an assert sees whichever screen is on top at that moment.
	/// </summary>
	static UIScreen Top => ScreenManager.Instance.GetTopScreen();
	/// <summary>
	/// Reads the save file again on each call; the int cast throws if that currency key is absent.
	/// </summary>
	int Inventory(string currency) => (int)Team["inventory"][currency];
	/// <summary>
	/// An empty tile gives 0; otherwise this is the side of the unit on the tile, which the tests
	/// treat as 1 for the player and 2 for the other side.
	/// </summary>
	static int PlayerAt(int x, int y) => BoardLogic.Instance.GetUnitAtTile(x, y)?.GetPlayer() ?? 0;

	/// <summary>Opens the debug mission list and starts the mission of its first node (FTUE01).</summary>
	void StartFirstDebugMission()
	{
		// The menu must be open for Press to find its buttons, and Missions pushes the debug
		// mission list.
		Run("key F1", "wait 1");
		Press("Skip All Tutorial");
		Press("Missions");
		// A clone name with no #n suffix presses the first node; the 30 frames let the mission
		// come up to the HUD.
		Run("press DebugMissionScreen/MissionList/Viewport/Content/MissionSelectionNodePrefab(Clone)", "wait 30");
	}

	[Fact]
	public void DebugMenuOpensByKeyOrFourTouchesAndItsButtonsWriteTheTeam()
	{
		BootAtHome();
		var menu = Program.Find("DebugMenu");
		Run("key F1", "wait 1");
		Assert.True(menu.activeSelf);
		Run("key F1", "wait 1");
		Assert.False(menu.activeSelf);
		// Four touches followed by a release of all touches open the menu, just as F1 does.
		Run("touch 4", "touch 0");
		Assert.True(menu.activeSelf);

		Press("Skip All Tutorial");
		Assert.True((bool)Team["tutorial"]["completed"]["FTUE"]);
		Assert.Null(Tutorial.Instance.GetActiveTutorial());
		Press("Get 10,000 Gold");
		Assert.Equal(10000, Inventory("regular"));
		Press("Get 100 Unit XP");
		Assert.Equal(100, Inventory("unitxp"));
		int points = Inventory("skillpoint"), energy = (int)Team["energy"]["campaign"]["amount"];
		Press("Get 100 Skill Points");
		Press("Get 1000 Energy");
		Press("Get 100 Player XP");
		// Skill points rise by the 100 bought plus one more, which goes with the level 2 that Get
		// 100 Player XP reaches (checked below).
		Assert.Equal(points + 100 + 1, Inventory("skillpoint"));
		Assert.Equal(energy + 1000, (int)Team["energy"]["campaign"]["amount"]);
		Assert.Equal(2, (int)Team["level"]);
		Press("Get All Units");
		Press("Get All Items");
		Press("Complete Normal Campaign");
		Press("Unlock Tree");
		Press("Time Travel 1h");
		Press("Win Next");
		Press("Meet Golem");
		var team = Team;
		// Get All Units gives exactly the units whose tuning entry carries an unlocked field, so
		// the two counts are compared.
		Assert.Equal(((JObject)BoardLogic.UnitsTuning["Units"]).Properties().Count(u => u.Value["unlocked"] != null), ((JObject)team["units"]).Count);
		Assert.Equal(((JObject)BoardLogic.EquipmentTuning["Equipment"]).Count, ((JObject)team["equipment"]).Count);
		Assert.True((bool)team["campaign"]["hard"]["unlocked"]);
		Assert.Equal(1, (int)team["campaign"]["hard"]["next"]);
		Assert.NotEmpty((JObject)team["tree"]);
		Assert.Equal(3600, (int)team["debug_time_offset"]);
		// Meet Golem runs after Time Travel 1h has moved the game clock, so the golem time lies at
		// least 3600 + 86400 seconds past the real current time.
		Assert.True((long)team["golem"] >= DateTimeOffset.UtcNow.ToUnixTimeSeconds() + 3600 + 86400);

		Press("Drag Thr");
		Press("Drag Thr. px");
		Assert.Equal(5, EventSystem.current.pixelDragThreshold);
		Press("Test Coins");
		Press("Test Skill Points");
		// The two test buttons together put 11 coin-collect effects into the header.
		Assert.Equal(11, Program.Find("Header").GetComponentsInChildren<CoinCollect>().Length);
		Press("Share TeamDoc");
		Assert.Equal(new[] { TeamPath }, NativeShare.Shared.Last().Files);
		Press("Notifications");
		Assert.NotEmpty(LocalNotification.Scheduled);
		Press("Enter Name");
		// OnOk takes the typed text and writes it to the save as the team name.
		Run("type EnterName/InputField Tester", "call EnterName.OnOk");
		Assert.Equal("Tester", (string)Team["name"]);
		Run("call HomeScreen.OnButtonCampaign", "wait 2");
		Press("Debug Names");
		Assert.True(ScreenManager.Instance.CampaignScreen.IsDebugNames());
		// With debug names on, campaign node 15 shows the mission id FTUE01.
		Assert.Equal("FTUE01", Program.Find("CampaignScreen/Scroll/Viewport/map/missions/Node15/button/node").GetComponent<TextMeshProUGUI>().text);

		// The new save resumes the FTUE's first mission.
		Press("Reset TeamDoc");
		Assert.IsType<HUDScreen>(Top);
		// The reset save has no units and no completed tutorials.
		Assert.Empty((JObject)Team["units"]);
		Assert.Empty((JObject)Team["tutorial"]["completed"]);
	}

	[Fact]
	public void DebugMissionListStartsMissionsWithoutCostOrRewardAndInMissionCheatsWork()
	{
		BootAtHome();
		StartFirstDebugMission();
		var nodes = Program.Find("DebugMissionScreen/MissionList/Viewport/Content").transform;
		// One node per tuning mission, in the tuning's key order, with each node labelled by its
		// mission name.
		Assert.Equal(((JObject)BoardLogic.MissionsTuning["Missions"]).Properties().Select(p => p.Name),
			Enumerable.Range(0, nodes.childCount).Select(i => nodes.GetChild(i).Find("Text").GetComponent<Text>().text));
		Assert.IsType<HUDScreen>(Top);
		// A snapshot of the save, taken so that the debug win can be shown to leave it unchanged.
		var before = File.ReadAllText(TeamPath);

		// The player moves one tile; Test Movement lets it go four. No AI leaves side 2 to the player.
		Run("key F1", "wait 1");
		Press("Test Movement");
		Press("No AI");
		Press("God Mode");
		// Selects the unit at (2,0) and taps (2,4), four tiles away, which Test Movement allows.
		Run("tap 2 0", "wait 2", "tap 2 4", "wait 60");
		Assert.Equal(1, PlayerAt(2, 4));
		var wolf = BoardLogic.Instance.GetUnitAtTile(2, 5);
		int health = wolf.GetHealth();
		// The tap on (2,5) is recorded as an attack in the replay, yet the wolf's health stays the
		// same.
		Run("tap 2 5", "wait 60");
		Assert.Contains("\"attack\"", File.ReadAllText(Path.Combine(DataPath, "sky", "replay.json")));
		Assert.Equal(health, wolf.GetHealth());
		// With No AI, after the turn ends the test itself moves the side-2 unit from (2,5) to
		// (3,5).
		Run("call HUDScreen.OnEndTurnButton", "wait 30", "tap 2 5", "wait 2", "tap 3 5", "wait 60");
		Assert.Equal(2, PlayerAt(3, 5));

		Press("Debug Win");
		Run("wait 30");
		Assert.IsType<DebugMissionScreen>(Top);
		// The file must be byte-for-byte equal: neither the start nor the win wrote to the team
		// file.
		Assert.Equal(before, File.ReadAllText(TeamPath));
		// The #2 suffix presses the second clone of the node prefab.
		Run("press DebugMissionScreen/MissionList/Viewport/Content/MissionSelectionNodePrefab(Clone)#2", "wait 30");
		var second = BoardLogic.MissionsTuning["Missions"][nodes.GetChild(1).Find("Text").GetComponent<Text>().text];
		// The replay stores the tuning object of the mission that was started, so it must equal
		// the second node's entry.
		Assert.Equal(second.ToString(), JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "sky", "replay.json")))["mission"].ToString());
	}

	[Fact]
	public void ReplayPlaysThePlayedMissionBackAndIsLeftThroughThePauseMenu()
	{
		BootAtHome();
		StartFirstDebugMission();
		// Two player moves with the other side's turn between them (150 frames), then a quit
		// through the pause menu; the replay left on disk holds five moves.
		Run("tap 2 0", "wait 2", "tap 2 1", "wait 60", "call HUDScreen.OnEndTurnButton", "wait 150",
			"tap 2 1", "wait 2", "tap 2 2", "wait 60", "call HUDScreen.OnButtonPauseMenu", "call HUDScreen.OnButtonQuitMission", "wait 5");
		var replayPath = Path.Combine(DataPath, "sky", "replay.json");
		var recorded = File.ReadAllText(replayPath);
		Assert.Equal(5, ((JArray)JObject.Parse(recorded)["moves"]).Count);

		Run("key F1");
		Press("Play Replay");
		// 300 frames give playback time to apply every recorded move.
		Run("wait 300");
		Assert.IsType<HUDScreen>(Top);
		// Both units end where the recorded game left them.
		Assert.Equal(1, PlayerAt(2, 2));
		Assert.Equal(2, PlayerAt(2, 3));
		Run("call HUDScreen.OnButtonPauseMenu", "call HUDScreen.OnButtonQuitMission", "wait 5");
		Assert.IsType<DebugMissionScreen>(Top);
		// Playing a replay back doesn't rewrite the replay file.
		Assert.Equal(recorded, File.ReadAllText(replayPath));
	}

	[Fact]
	public void EditorPaintsSavesPlaysAndReloadsAMission()
	{
		InEditor(editor => {
			// Each dialog opens from an EditorHUD handler, gets its text typed into the input
			// field and is confirmed with Return.
			string[] Dialog(string open, string text) => new[] { "call EditorHUD." + open, "type DialogPrefab(Clone)/InputField " + text, "key Return", "wait 2" };
			// FindIndex returns -1 when no option has that label.
			int Option(Dropdown dropdown, string text) => dropdown.options.FindIndex(o => o.text == text);

			Run(Dialog("OnLoadMissionButton", "Forest02"));
			var original = editor.GetMapString();
			Run("select EditorHUD/TerrainDropdown " + Option(editor.TerrainDropdown, "Rock"), "tap 0 0");
			var painted = editor.GetMapString();
			// Painting tile (0,0) changes only the first three characters of the map string.
			Assert.Equal("01a" + original.Substring(3), painted);
			// Mode 1 places a Wolf at (4,6) with two AI roles and skill level 3. The two undos
			// take back both the unit and the paint, so the map returns to the loaded one.
			Run("select EditorHUD/ModeSelect 1", "select EditorHUD/UnitDropdown " + Option(editor.UnitDropdown, "Wolf"), "select EditorHUD/AIRoleDropdown 1 2",
				"type EditorHUD/SkillLevelInput 3", "tap 4 6", "call EditorHUD.Undo", "call EditorHUD.Undo");
			Assert.Equal(original, editor.GetMapString());
			Run("call EditorHUD.Redo", "call EditorHUD.Redo");
			Assert.Equal(painted, editor.GetMapString());
			// Modes 2 to 5 each place a mark at (4, mode); the saved mission shows them as 0402 to
			// 0405.
			for (int mode = 2; mode <= 5; mode++)
				Run("select EditorHUD/ModeSelect " + mode, "tap 4 " + mode);
			Run(Dialog("OnSaveMapButton", "edited"));
			Run(Dialog("OnSaveMissionButton", "Edited"));
			var json = Path.Combine(Application.streamingAssetsPath, "JSON");
			// Saving writes into the copy of the JSON folder that InEditor set up.
			Assert.Equal(painted, (string)JObject.Parse(File.ReadAllText(Path.Combine(json, "maps.json")))["Maps"]["edited"]);
			var mission = JObject.Parse(File.ReadAllText(Path.Combine(json, "missions.json")))["Missions"]["Edited"];
			Assert.Equal("edited", (string)mission["map"]);
			Assert.Contains(mission["units"], u => (string)u["id"] == "Wolf" && (int)u["x"] == 4 && (int)u["y"] == 6
				&& u["ai"].Values<string>().SequenceEqual(new[] { "hunter", "spawn_seeker" }) && (int)u["skillLevel"] == 3);
			Assert.Equal("0402", (string)mission["playerSpawn"]);
			Assert.Contains("0403", mission["unitSpawn"].Values<string>());
			Assert.Contains("0404", mission["startSpawn"].Values<string>());
			Assert.Equal(new[] { "0405" }, mission["aiSpawn"].Values<string>());

			// A load drops the undo history: undo can't bring back the board of before the load.
			Run(Dialog("OnLoadMissionButton", "Edited"));
			Run("call EditorHUD.Undo", "call EditorHUD.Undo");
			Assert.Equal(painted, editor.GetMapString());
			// A mission name that names none leaves the editor as it was.
			Run(Dialog("OnLoadMissionButton", "Missing"));
			Assert.Equal("Edited", editor.MissionLabel.text);
			Assert.Equal(painted, editor.GetMapString());

			// P plays the loaded mission: the Wolf stands on side 2 and the player starts on the
			// spawn placed at (4,2).
			Run("key P", "wait 40");
			Assert.IsType<HUDScreen>(Top);
			Assert.Equal(2, PlayerAt(4, 6));
			Assert.Equal(1, PlayerAt(4, 2));
			Run("call HUDScreen.OnButtonPauseMenu", "call HUDScreen.OnButtonQuitMission", "wait 5");
			Assert.IsType<EditorHUD>(Top);
			// Quitting returns to the editor with the board as it was before play.
			Assert.Equal(painted, editor.GetMapString());
			// The reloaded mission keeps the unit's skill level for the next save.
			Run(Dialog("OnSaveMissionButton", "Edited"));
			mission = JObject.Parse(File.ReadAllText(Path.Combine(json, "missions.json")))["Missions"]["Edited"];
			Assert.Contains(mission["units"], u => (string)u["id"] == "Wolf" && (int?)u["skillLevel"] == 3);

			// A fresh engine starts the editor again, so the new EditorHUD has to be looked up.
			Engine.Reset();
			Program.Start(true);
			editor = UnityEngine.Object.FindObjectOfType<EditorHUD>();
			Run("tap 0 0");
			Run(Dialog("OnLoadMapButton", "edited"));
			Assert.Equal(painted, editor.GetMapString());
			Run("call EditorHUD.Undo");
			// A map load leaves no undo step either, so Undo keeps the loaded board.
			Assert.Equal(painted, editor.GetMapString());
		});
	}

	/// <summary>
	/// The first mission of a run loads its environment scene; the debug menu's replay, pressed while
	/// that load is still going, loads it again. One copy stays loaded and nothing throws.
	/// </summary>
	[Fact]
	public void AMissionStartedWhileTheEnvironmentLoadsLeavesOneEnvironment()
	{
		// A first run plays a mission, which saves a replay.
		BootAtHome();
		StartFirstDebugMission();
		// The reset and the new tutorial repeat what the GameTest constructor does, which makes
		// this a second app run over the same save folder and its replay.
		Engine.Reset();
		Tutorial.Instance = new Tutorial();
		BootAtHome();
		Run("key F1", "wait 1");
		Press("Skip All Tutorial");
		Press("Missions");
		Run("key F1");
		// Play Replay is pressed one frame after the node, while the mission's environment scene
		// is still loading.
		Run("press DebugMissionScreen/MissionList/Viewport/Content/MissionSelectionNodePrefab(Clone)", "press " + Button("Play Replay"), "wait 30");
		Assert.IsType<HUDScreen>(Top);
		// Exactly one loaded scene has that name.
		Assert.Single(Enumerable.Range(0, SceneManager.sceneCount), i => SceneManager.GetSceneAt(i).name == "proto_level_01");
		Assert.DoesNotContain("NullReferenceException", Log.ToString());
	}

	[Fact]
	public void ACommandThatThrowsShowsTheCrashScreenWhoseButtonsShareAndClose()
	{
		// Calls a method on the graphics debug component with the path given after the space.
		const string Toggle = "call DebugMenu/GraphicsSettings/GraphicsQualityDebugUIComponent.ToggleGameObjectActive ";
		BootAtHome();
		// A wrong path is refused and makes nothing; a hidden object's listener can't be called.
		Assert.Contains("! nothing at HomeScreen/NoSuchButton", Run("press HomeScreen/NoSuchButton"));
		// Program.Find throws ArgumentException when nothing is at the path; the tests use this to
		// prove that an object is gone.
		Assert.Throws<ArgumentException>(() => Program.Find("HomeScreen/NoSuchButton"));
		Assert.Contains("! hidden", Run(Toggle + "DebugMenu/Buttons2"));
		// With the menu open the same call succeeds and hides Buttons2.
		Run("key F1", Toggle + "DebugMenu/Buttons2");
		Assert.False(Program.Find("DebugMenu/Buttons2").activeSelf);

		// A listener that throws is logged as the engine logs it: the crash screen shows it.
		Run(Toggle + "null");
		Assert.Contains("NullReferenceException", Program.Find("BSOD(Clone)/Text").GetComponent<TextMeshProUGUI>().text);
		Run("press BSOD(Clone)/ShareButton");
		Assert.Equal(new[] { TeamPath }, NativeShare.Shared.Last().Files);
		// The plain Button closes the crash screen.
		Run("press BSOD(Clone)/Button", "key F1");
		Assert.Throws<ArgumentException>(() => Program.Find("BSOD(Clone)"));

		// In a mission the replay is shared too.
		StartFirstDebugMission();
		Run("key F1", Toggle + "null", "press BSOD(Clone)/ShareButton");
		// In a mission the share lists the replay first, then the save, and its text carries the
		// exception.
		Assert.Equal(new[] { Path.Combine(DataPath, "sky", "replay.json"), TeamPath }, NativeShare.Shared.Last().Files);
		Assert.Contains("NullReferenceException", NativeShare.Shared.Last().Text);
	}
}
