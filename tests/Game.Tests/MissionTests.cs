/*
 * Drives the campaign through scripted input commands on top of GameTest. Each fact calls OnMap to
 * boot a player past the tutorials and edit the save's team document before the campaign screen
 * opens, then plays with Play, EndTurn and Summon. It then checks screens, labels, the board and
 * the saved Team. The static helpers read the ScreenManager and BoardLogic singletons and find UI
 * objects by hierarchy path, so every path must match the scene. Food is recomputed on each read,
 * so tests take it before the action whose charge they measure.
 */
using System;
using System.IO;
using System.Linq;
using FMODUnity;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>A campaign mission from the map to its rewards, each from the start past the FTUE.</summary>
public class MissionTests : GameTest
{
	/// <summary>
	/// Nodes are named NodeN with N counting down along the schedule, so mission i sits under
	/// Node(15 - i).
	/// </summary>
	const string Map = "CampaignScreen/Scroll/Viewport/map/missions/";
	const string Intro = "CampaignScreen/MissionIntro/PopupPanel/";
	/// <summary>
	/// Both properties fetch the singleton on every access instead of caching it, so they return
	/// whatever instance exists when a step runs.
	/// </summary>
	static ScreenManager SM => ScreenManager.Instance;
	static BoardLogic Board => BoardLogic.Instance;
	/// <summary>
	/// Assertions compare these displayed strings, so numbers on screen are checked as text.
	/// </summary>
	static string Text(string path) => Program.Find(path).GetComponent<TextMeshProUGUI>().text;
	static bool Active(string path) => Program.Find(path).activeInHierarchy;
	static Unit At(int x, int y) => Board.GetUnitAtTile(x, y);
	/// <summary>
	/// Gathers the text of every label with this object name anywhere under HUDScreen, for labels
	/// such as health numbers that repeat across widgets.
	/// </summary>
	static string[] HudTexts(string name) => Program.Find("HUDScreen").GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.name == name).Select(t => t.text).ToArray();
	/// <summary>
	/// Campaign energy derived from the saved amount and refill time at the current server time.
	/// </summary>
	static int Food => Energy.Calculate("campaign", ServerTime.Get());
	/// <summary>
	/// Adds a level 1 Fairy with no xp to the team's units, replacing any entry already there.
	/// </summary>
	static void Fairy(JObject team) => team["units"]["Fairy"] = new JObject { ["level"] = 1, ["xp"] = 0 };

	/// <summary>A player past every tutorial with <paramref name="next"/> missions won (the save edited by <paramref name="prep"/>), on the map.</summary>
	void OnMap(int next = 0, Action<JObject> prep = null)
	{
		BootAtHome();
		// F1 opens the debug menu and a second F1 closes it; every DebugMenu call in these tests
		// is wrapped this way.
		Run("key F1", "call DebugMenu.SkipAllTutorial", "key F1");
		// next is the count of normal missions won; it also places the player's marker, so next 2
		// puts it on Node13.
		BoardLogic.TeamDoc["campaign"]["normal"]["next"] = next;
		// prep edits the live team document before the campaign screen opens, so the map is built
		// from the edited save.
		prep?.Invoke(BoardLogic.TeamDoc);
		Run("call HomeScreen.OnButtonCampaign", "wait 5");
	}

	/// <summary>Taps the node of scheduled mission <paramref name="index"/> (laid out in reverse) and Play; skips a dialogue before it.</summary>
	void Play(int index)
	{
		// Index 2 presses Node13, then Play; the 40 frames give the mission time to load before
		// the dialogue check.
		Run($"press {Map}Node{15 - index}", $"press {Intro}FancyButton", "wait 40");
		// Close is called only when a dialogue actually opened, because some missions go straight
		// to the board.
		if (SM.DialogueScreen.gameObject.activeSelf) Run("call DialogueScreen.Close", "wait 2");
	}

	/// <summary>End Turn, yes when it asks, then the AI's turn.</summary>
	void EndTurn()
	{
		Run("call HUDScreen.OnEndTurnButton");
		// The confirmation appears only while the player still has actions left (its title is
		// ACTIONS LEFT); accepting it ends the turn.
		if (SM.PopupScreen.IsVisible()) Run("call PopupScreen.OnAcceptDialog");
		// 200 frames cover the AI's turn, so the next step starts back on the player's side.
		Run("wait 200");
	}

	/// <summary>
	/// The 20 frames let the spawner's cards appear before one is clicked and the target tile is
	/// tapped.
	/// </summary>
	void Summon(int x, int y) => Run("call HUDScreen.OnSpawnButton", "wait 20", "call UnitWidget.OnClick", $"tap {x} {y}", "wait 5");

	[Fact]
	public void MapShowsTheScheduleAndANodeOpensItsIntro()
	{
		OnMap(next: 2);
		// With next 2 the first three missions show on Nodes 15 to 13, and Node12 stays hidden.
		Assert.Equal(new[] { "A Wolf on the Path", "Bunnies Ahead", "Clearing the Way" }, new[] { 15, 14, 13 }.Select(n => Text(Map + "Node" + n + "/button/node")));
		Assert.False(Active(Map + "Node12/button/node"));
		// The marker hangs under the node of the mission at index next.
		Assert.Equal("Node13", SM.CampaignScreen.GetPlayerButton().transform.parent.name);

		Run($"press {Map}Node13");
		// Node13 is mission index 2, so the intro reads ENCOUNTER 3, along with its coin reward
		// and the Food cost of Play.
		Assert.Equal(("ENCOUNTER 3", "CLEARING THE WAY", "Defeat all enemies", "15", "3"), (Text(Intro + "BattleNum"), Text(Intro + "Title"),
			Text(Intro + "Description"), Text(Intro + "Coins/Amount"), Text(Intro + "FancyButton/EnergyCost")));
		// The difficulty toggle stays hidden until the normal campaign is complete.
		Assert.False(Active(Intro + "Difficulty"));

		// With hard unlocked the toggle switches the intro between the hard terms and a free normal replay.
		Run("call CampaignScreen.OnButtonCloseMissionInfo", "key F1", "call DebugMenu.CompleteNormalCampaign", "key F1", "call CampaignScreen.OnRefresh", $"press {Map}Node15");
		// Once the normal campaign is complete, the first mission's intro opens with the hard
		// reward and cost.
		Assert.True(Active(Intro + "Difficulty"));
		Assert.Equal(("40", "5"), (Text(Intro + "Coins/Amount"), Text(Intro + "FancyButton/EnergyCost")));
		Run("call CampaignScreen.OnButtonToggleDifficulty");
		// The free normal replay hides the coin reward entirely rather than showing 0.
		Assert.False(Active(Intro + "Coins"));
		Assert.Equal("0", Text(Intro + "FancyButton/EnergyCost"));
	}

	[Fact]
	public void PlayChecksFoodThenPopulatesTheBoardAndTakesIt()
	{
		OnMap(next: 2);
		// Leaves exactly 2 Food against a cost of 3, so Play must refuse with the FOOD popup and
		// stay on the map.
		Energy.Consume("campaign", Food - 2, ServerTime.Get());
		Play(2);
		Assert.Same(SM.CampaignScreen, SM.GetTopScreen());
		Assert.Equal("FOOD", Text("PopupScreen/Title"));

		Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.GetEnergy", "key F1");
		// Read after the debug refill so the next check measures only the mission's charge.
		int food = Food;
		Run($"press {Intro}FancyButton", "wait 40");
		Assert.Same(SM.HUDScreen, SM.GetTopScreen());
		Assert.Equal(food - 3, (int)Team["energy"]["campaign"]["amount"]);
		// Enemies are player 2's units, each listed with its type and tile.
		Assert.Equal(new[] { "Bunny 1,4", "Bunny 3,4", "Bunny 2,5" }, Board.GetUnits().Where(u => u.GetPlayer() == 2).Select(u => $"{u.GetUnitType()} {u.GetX()},{u.GetY()}"));
		var avatar = (GameObject)At(2, 0).GameObject;
		Assert.True(At(2, 0).IsPlayer() && avatar.GetComponent<UnitAvatar>() != null && avatar.GetComponent<Animator>() != null);
		// The two start spawn tiles flank the avatar at (2,0).
		Assert.Equal(new[] { new Vector2Int(1, 0), new Vector2Int(3, 0) }, Board.GetStartSpawnTiles());
		// Before the encounter begins, the end turn button reads BEGIN ENCOUNTER and player 1
		// holds 4 Embers.
		Assert.Equal(("Defeat all enemies", "BEGIN ENCOUNTER", "4"), (Text("HUDScreen/MissionGoals"), Text("HUDScreen/EndTurnButton/Text"),
			Text("HUDScreen/UnitsSpawner/MySpawnPoints/Player1SpawnPoints")));
		// Starting the mission writes sky/replay.json under the data path, naming the map.
		Assert.Equal("forest02", (string)JObject.Parse(File.ReadAllText(Path.Combine(DataPath, "sky", "replay.json")))["mission"]["map"]);

		// Food taken partway through a refill keeps the time earned toward the next point.
		long refillStart = ServerTime.Get() - 100;
		// 10 Food with a refill begun 100 seconds earlier; the restart costs 3, leaving 7, and
		// last_time must remain refillStart instead of moving to now.
		BoardLogic.TeamDoc["energy"]["campaign"] = new JObject { ["amount"] = 10, ["last_time"] = refillStart };
		Run("call HUDScreen.OnButtonRestart", "wait 40");
		Assert.Equal((7, refillStart), ((int)Team["energy"]["campaign"]["amount"], (long)Team["energy"]["campaign"]["last_time"]));
	}

	[Fact]
	public void SummonPhasePlacesAUnitOnAStartTileForItsEmbers()
	{
		// The owned Wolf, Golem and Fairy become the spawner's cards.
		OnMap(next: 2, t => { t["units"]["Wolf"] = new JObject { ["level"] = 1, ["xp"] = 0 }; t["units"]["Golem"] = new JObject { ["level"] = 1, ["xp"] = 0 }; Fairy(t); });
		Play(2);
		Run("call HUDScreen.OnSpawnButton", "wait 20");
		// The third card is the Fairy's.
		const string card = "HUDScreen/UnitsSpawner/Scroller/Viewport/UnitsGrid/UnitWidgetPrefab(Clone)#3/";
		// The Fairy's card shows a cost of 2 Embers and 8 health.
		Assert.Equal(("2", "8"), (Text(card + "UnitListWidget/SpawnCost"), Text(card + "UnitHealth")));
		Run($"call {card}UnitWidget.OnClick", "tap 2 1", "wait 5");
		// (2,1) is not a start spawn tile, so nothing is placed and all 4 Embers remain.
		Assert.Null(At(2, 1));
		Assert.Equal(4, Board.GetSpawnPoints(1));

		Run("call HUDScreen.OnSpawnButton", "wait 20", $"call {card}UnitWidget.OnClick", "tap 1 0", "wait 5");
		// (1,0) is a start spawn tile, so the Fairy appears there with its avatar component.
		Assert.Equal("Fairy", At(1, 0).GetUnitType());
		Assert.NotNull(((GameObject)At(1, 0).GameObject).GetComponent<UnitAvatar>());
		// 4 - 2 = 2 Embers, and the HUD counter shows the same.
		Assert.Equal(2, Board.GetSpawnPoints(1));
		Assert.Equal("2", Text("HUDScreen/UnitsSpawner/MySpawnPoints/Player1SpawnPoints"));

		EndTurn();
		// The first End Turn closes the summon phase, and the button's label changes from BEGIN
		// ENCOUNTER.
		Assert.False(Board.IsSpawningTurn());
		Assert.Equal("END TURN", Text("HUDScreen/EndTurnButton/Text"));
	}

	[Fact]
	public void TapsAndADragMoveAndAttackUntilTheEnemyDies()
	{
		OnMap();
		Play(0);
		var player = Board.GetPlayerUnit();
		Run("tap 2 0");
		// Selecting the avatar shows its full 15 health.
		Assert.Equal("15/15", Text("HUDScreen/UnitDetail/Health"));
		Run("tap 2 3", "wait 30");
		// A tap on (2,3) leaves the avatar at (2,0) with all 10 moves unspent.
		Assert.Equal((2, 0, 10), (player.GetX(), player.GetY(), player.GetMovesLeft()));
		// The avatar is selected first, then the tile one row up is tapped.
		Run("tap 2 0", "tap 2 1", "wait 30");
		Assert.Equal(1, player.GetY());

		EndTurn();
		var wolf = At(2, 3);
		// The drag moves the avatar to (2,2), and the tap on the wolf attacks it, leaving 2
		// health.
		Run("drag 2 1 2 2", "wait 30", "tap 2 3", "wait 5");
		Assert.Equal((2, 2), (player.GetY(), wolf.GetHealth()));
		// The hit's numbers appear among the HUD labels: one named Text reads 3 and a health label
		// reads 2.
		Assert.Contains("3", HudTexts("Text"));
		Assert.Contains("2", HudTexts("_healthText"));

		EndTurn();
		// The wolf hit back during the AI's turn.
		Assert.True(player.GetHealth() < 15);
		Run("tap 2 2", "tap 2 3", "wait 5");
		// Health reaches 0 at once, but the unit leaves its tile and the victory screen opens only
		// after the 90-frame wait.
		Assert.Equal(0, wolf.GetHealth());
		Run("wait 90");
		Assert.Null(At(2, 3));
		Assert.Same(SM.MissionVictoryScreen, SM.GetTopScreen());
	}

	[Fact]
	public void SkillButtonUsesTheEquippedSwordsSkill()
	{
		// Owning rusty_sword and setting it in hand1 is enough for the avatar to carry it and use
		// its skill.
		OnMap(prep: t => { t["equipment"]["rusty_sword"] = new JObject(); t["player"]["hand1"] = "rusty_sword"; });
		Play(0);
		var player = Board.GetPlayerUnit();
		// The sword model is a clone attached under the right hand's mount joint.
		Assert.NotNull(((GameObject)player.GameObject).transform.Find(
			"skeleton/root_JNT/spineMid_JNT/ribs_JNT/Rclav_JNT/Rshoulder_JNT/Relbow_JNT/Rhand_JNT/Rmount_JNT/rusty_sword(Clone)"));
		Run("tap 2 0", "tap 2 1", "wait 30");
		EndTurn();
		// Moves to (2,2), reselects the avatar and arms the skill before targeting.
		Run("tap 2 1", "tap 2 2", "wait 30", "tap 2 2", "call HUDScreen.OnSkillButton");
		Assert.Equal(("Slash", "READY"), (Text("HUDScreen/SkillButton/Name"), Text("HUDScreen/UnitDetail/Skill/SkillReady")));
		Run("tap 2 3", "wait 60");
		// Slash leaves the target at 1 health.
		Assert.Equal(1, At(2, 3).GetHealth());
		// After use the cooldown is 3, and the READY label shows that count instead.
		Assert.Equal((3, "3"), (player.GetSkillCooldown(), Text("HUDScreen/UnitDetail/Skill/SkillReady")));
	}

	[Fact]
	public void EndTurnAsksWhileActionsAreLeftAndTheAITurnEndsByItself()
	{
		OnMap(next: 3, Fairy);
		Play(3);
		Summon(2, 0);
		Run("call HUDScreen.OnEndTurnButton", "wait 5");
		// The first End Turn closes the spawn phase with no prompt.
		Assert.False(SM.PopupScreen.IsVisible() || Board.IsSpawningTurn());
		Run("call HUDScreen.OnEndTurnButton");
		// The fairy still has actions, so the next End Turn asks; closing the popup keeps player
		// 1's turn.
		Assert.Equal("ACTIONS LEFT", Text("PopupScreen/Title"));
		Run("call PopupScreen.OnCloseDialog");
		Assert.Equal(1, Board.GetCurrentPlayer());

		// The fairy ends the turn on the Embersource: one Ember for the tile and one of income.
		Run("tap 2 0", "tap 3 1", "wait 30", "call HUDScreen.OnEndTurnButton");
		// With the fairy's actions spent, no prompt appears and the AI takes over.
		Assert.False(SM.PopupScreen.IsVisible());
		Assert.True(Board.IsAITurn());
		Run("wait 300");
		Assert.False(Board.IsAITurn());
		// Turn 2 with 2 Embers: the tile's Ember plus one of income.
		Assert.Equal((2, 2), (Board.GetTurnCount(), Board.GetSpawnPoints(1)));
		Assert.True(Active("HUDScreen/World") && Active("HUDScreen/EndTurnButton"));

		Run("call HUDScreen.OnToggleDangerZone");
		// The toggle relabels its button HIDE and saves dz as true in the team.
		Assert.Equal("HIDE", Text("HUDScreen/DangerZone/show"));
		Assert.True((bool)Team["dz"]);
	}

	[Fact]
	public void PauseMenuSwitchesSoundRestartsForFoodAndQuitsAsALoss()
	{
		OnMap(next: 2);
		// Read before Play; the start and the restart each charge 3, leaving food - 6.
		int food = Food;
		Play(2);
		Run("call HUDScreen.OnButtonPauseMenu");
		// The pause menu stops time (timeScale 0) and shows the restart cost.
		Assert.Equal((0f, "3"), (Time.timeScale, Text("HUDScreen/PauseScreen/RestartButton/cost")));
		Run("call HUDScreen/PauseScreen/MusicSwitch2/SwitchYesNo.Toggle", "call HUDScreen/PauseScreen/SFXSwitch2/SwitchYesNo.Toggle");
		// Each switch writes its option to the team and mutes the matching FMOD bus.
		Assert.Equal((false, false), ((bool)Team["options"]["music"], (bool)Team["options"]["sfx"]));
		Assert.True(RuntimeManager.BusMuted["bus:/Bus_Music"] && RuntimeManager.BusMuted["bus:/Bus_SoundEffects"]);

		// Restarting while the AI's units are on the move loads a fresh board and charges again.
		Run("call HUDScreen.OnButtonClosePauseMenu");
		EndTurn();
		// Only 3 frames pass after the AI gets the turn, so the restart lands while its turn is
		// still running.
		Run("call HUDScreen.OnEndTurnButton", "call PopupScreen.OnAcceptDialog", "wait 3");
		Assert.True(Board.IsAITurn());
		Run("call HUDScreen.OnButtonPauseMenu", "call HUDScreen.OnButtonRestart", "wait 40");
		Assert.DoesNotContain("[Exception]", Log.ToString());
		// The fresh board is back in the spawn phase with its 4 starting units.
		Assert.True(Board.IsSpawningTurn() && Board.GetUnits().Count == 4);
		Assert.Equal(food - 6, (int)Team["energy"]["campaign"]["amount"]);

		Run("call HUDScreen.OnButtonPauseMenu", "call HUDScreen.OnButtonQuitMission", "wait 5");
		Assert.Same(SM.CampaignScreen, SM.GetTopScreen());
		// Quitting records one loss for Forest02, leaves next at 2 and restores timeScale to 1.
		Assert.Equal((1, 2, 1f), ((int)Team["campaign"]["normal"]["loss"]["Forest02"], (int)Team["campaign"]["normal"]["next"], Time.timeScale));
	}

	[Fact]
	public void VictoryGivesTheRewardsOnceThroughItsClipsThenTheUnlockedUnit()
	{
		// 95 xp, so the mission's 10 xp crosses into level 2, and the bar reads 105/200.
		OnMap(next: 1, t => t["xp"] = 95);
		Play(1);
		Run("key F1", "call DebugMenu.DebugWin", "key F1", "wait 10");
		Assert.Same(SM.MissionVictoryScreen, SM.GetTopScreen());
		Assert.Equal("10", Text("MissionVictoryScreen/Reward/Amount"));
		Run("wait 120");
		// "mission_victory" -> OnProgressBar eases the bar past the level; "level_up" flies the skill point and closes.
		Assert.Equal("105/200", Text("MissionVictoryScreen/ProgressBar/Text"));
		Assert.Contains("start event:/Presentation/Currency/SkillUp", Log.ToString());
		Assert.False(SM.LevelUp.gameObject.activeSelf);
		Run("call MissionVictoryScreen.OnRefresh");
		var team = Team;
		// The rewards land in the save once: 10 regular coins, 105 xp, level 2, one skill point,
		// next advanced to 2.
		Assert.Equal((10, 105, 2, 1, 2), ((int)team["inventory"]["regular"], (int)team["xp"], (int)team["level"],
			(int)team["inventory"]["skillpoint"], (int)team["campaign"]["normal"]["next"]));
		Assert.NotNull(team["units"]["Fairy"]);

		Run("call MissionVictoryScreen.OnButtonClaim", "wait 2");
		// Claim spawns one CoinCollect under the Header for each of the 10 coins.
		Assert.Equal(10, Program.Find("Header").GetComponentsInChildren<CoinCollect>().Length);
		Assert.Equal("FAIRY UNLOCKED", Text("UnitUnlock/BannerBig/title"));
		Run("call UnitUnlock.CloseDialog", "wait 60");
		Assert.Same(SM.CampaignScreen, SM.GetTopScreen());
		// Back on the map, the next node is shown and the header shows the new coin total.
		Assert.Equal(("Clearing the Way", "10"), (Text(Map + "Node13/button/node"), Text("Header/Regular/Text")));
	}

	[Fact]
	public void DefeatCountsTheLossAndItsRestartChecksFood()
	{
		OnMap(next: 3);
		Play(3);
		// The player walks up to the boar's row and waits there.
		var player = Board.GetPlayerUnit();
		// The loop stops as soon as another screen covers the HUD, and never runs past 12 turns.
		for (int turn = 0; turn < 12 && SM.GetTopScreen() == SM.HUDScreen; turn++) {
			// From the second turn on, the avatar steps up column 1, one row per turn, until it
			// reaches row 2.
			if (turn > 0 && player.GetY() < 2) Run($"tap 1 {player.GetY()}", $"tap 1 {player.GetY() + 1}", "wait 30");
			EndTurn();
		}
		Assert.Same(SM.MissionDefeatScreen, SM.GetTopScreen());
		// One loss is recorded for Forest10, and the defeat screen's restart shows the 3 Food
		// cost.
		Assert.Equal(1, (int)Team["campaign"]["normal"]["loss"]["Forest10"]);
		Assert.Equal("3", Text("MissionDefeatScreen/RestartButton/cost"));

		Energy.Consume("campaign", Food - 2, ServerTime.Get());
		Run("call MissionDefeatScreen.OnButtonRestart");
		Assert.Equal("FOOD", Text("PopupScreen/Title"));
		// A refused restart leaves the defeat screen on top.
		Assert.Same(SM.MissionDefeatScreen, SM.GetTopScreen());
		Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.GetEnergy", "key F1", "call MissionDefeatScreen.OnButtonRestart", "wait 40");
		Assert.Same(SM.HUDScreen, SM.GetTopScreen());
		// The restart rebuilds the board: spawn phase again, and the avatar back at 15 health.
		Assert.True(Board.IsSpawningTurn() && Board.GetPlayerUnit().GetHealth() == 15);
		Assert.DoesNotContain("[Exception]", Log.ToString());
	}

	[Fact]
	public void AMatchEndingAsTheAIsBlowLandsEndsTheAITurnCleanly()
	{
		OnMap(next: 3);
		Play(3);
		// The player waits in the boar's reach; the AI's turns run in short steps until the blow that kills lands.
		var player = Board.GetPlayerUnit();
		for (int turn = 0; turn < 12 && player.GetHealth() > 0; turn++) {
			if (turn > 0 && player.GetY() < 2) Run($"tap 1 {player.GetY()}", $"tap 1 {player.GetY() + 1}", "wait 30");
			Run("call HUDScreen.OnEndTurnButton");
			if (SM.PopupScreen.IsVisible()) Run("call PopupScreen.OnAcceptDialog");
			// Waiting in 10-frame steps stops right after the killing blow, while the AI's turn is
			// still running.
			for (int step = 0; step < 20 && player.GetHealth() > 0; step++) Run("wait 10");
		}
		Assert.True(Board.IsAITurn() && player.GetHealth() == 0);
		// The match ends while the attack's completion waits on the fall.
		Assert.DoesNotContain("[Exception]", Run("key F1", "call DebugMenu.DebugWin", "key F1", "wait 90"));
		Assert.Same(SM.MissionVictoryScreen, SM.GetTopScreen());
	}

	[Fact]
	public void AnAIGolemsStompThatKillsFromARuneIsPlannedAndPlayed()
	{
		// The mission is built in the level editor and then played with P.
		InEditor(editor => {
			// Dropdowns are set by index, so each option's index is looked up from its text.
			string Option(UnityEngine.UI.Dropdown dropdown, string text) => dropdown.options.FindIndex(o => o.text == text).ToString();
			// Forest02 without its bunnies: an AI Golem two tiles from a player's Wolf (5 health), a Potency Rune between.
			Run("call EditorHUD.OnLoadMissionButton", "type DialogPrefab(Clone)/InputField Forest02", "key Return", "wait 2",
				"select EditorHUD/TerrainDropdown " + Option(editor.TerrainDropdown, "Potency Rune"), "tap 2 4",
				"select EditorHUD/ModeSelect 1", "select EditorHUD/UnitDropdown 0", "tap 1 4", "tap 3 4", "tap 2 5",
				"select EditorHUD/UnitDropdown " + Option(editor.UnitDropdown, "Golem"), "tap 2 5",
				"select EditorHUD/UnitDropdown " + Option(editor.UnitDropdown, "Wolf"), "select EditorHUD/UnitPlayerSelect 1", "tap 2 3",
				"key P", "wait 40", "key F1", "call DebugMenu.SkipAllTutorial", "key F1");
			// Kept before the turns so the Wolf's health can be read after the kill.
			var wolf = At(2, 3);
			EndTurn();
			// The Golem's 4 damage can't kill from where it stands; its Stomp from the rune (+3) does.
			var turn = Run("call HUDScreen.OnEndTurnButton", "call PopupScreen.OnAcceptDialog", "wait 200");
			Assert.DoesNotContain("[Exception]", turn);
			// The Golem ends on the rune at (2,4), and the Wolf is at 0 health.
			Assert.Equal(("Golem", 0), (At(2, 4).GetUnitType(), wolf.GetHealth()));
			Assert.False(Board.IsAITurn());
		});
	}
}
