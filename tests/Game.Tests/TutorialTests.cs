using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
	const string Node = "press CampaignScreen/Scroll/Viewport/map/missions/Node", Play = "press CampaignScreen/MissionIntro/PopupPanel/FancyButton",
		Next = "call DialogueScreen.OnButton", Tap = "call TutorialOverlays.OnButtonPressed";

	// Tutorial.Instance is static, as in one run of the game: each test starts it anew, and seeds the game's randomness.
	public TutorialTests() { Tutorial.Instance = new Tutorial(); Utils.sRandRand = new System.Random(7); }

	static string Stage => Tutorial.Instance.GetActiveTutorial()?.GetCurrentStage().GetName();
	bool Completed(string tutorial) => (bool?)Team["tutorial"]["completed"][tutorial] == true;

	/// <summary>Runs the commands, then frames until the active tutorial stage is the given one (null: none).</summary>
	void Step(string stage, params string[] commands)
	{
		Run(commands);
		for (int i = 0; i < 300 && Stage != stage; i++) Frames(1);
		Assert.Equal(stage, Stage);
	}

	/// <summary>Presses the first item card of the equipment screen (after its "none" cell).</summary>
	static string Card => "press EquipmentScreen/noscroll/" + Program.Find("EquipmentScreen/noscroll").transform.GetChild(1).name;

	void EndTurn()
	{
		Run("call HUDScreen.OnEndTurnButton");
		if (ScreenManager.Instance.PopupScreen.IsVisible()) Run("call PopupScreen.OnAcceptDialog");
		for (int i = 0; i < 30 && BoardLogic.Instance.GetCurrentPlayer() != 1; i++) Frames(10);
	}

	/// <summary>Plays side 1 to the victory screen: each unit attacks an enemy in reach, else steps toward the nearest.</summary>
	void Win()
	{
		var board = BoardLogic.Instance;
		for (int turn = 0; turn < 20 && !(ScreenManager.Instance.GetTopScreen() is MissionVictoryScreen); turn++) {
			foreach (var u in board.GetUnits().Where(u => u.GetPlayer() == 1).ToList()) {
				var enemies = board.GetUnits().Where(e => e.GetPlayer() == 2).ToList();
				if (enemies.Count == 0 || u.GetHealth() <= 0 || u.GetIsDone()) continue;
				Run($"tap {u.GetX()} {u.GetY()}");
				int Dist(int x, int y) => enemies.Min(e => 10 * (Math.Abs(e.GetX() - x) + Math.Abs(e.GetY() - y)) + Math.Max(Math.Abs(e.GetX() - x), Math.Abs(e.GetY() - y)));
				var target = u.AttackTiles.FirstOrDefault(a => enemies.Any(e => e.GetX() == a.x && e.GetY() == a.y));
				var step = u.MoveTiles.Where(m => board.GetUnitAtTile(m.x, m.y) == null).OrderBy(m => Dist(m.x, m.y)).FirstOrDefault();
				if (target != null) Run($"tap {target.x} {target.y}", "wait 70");
				else if (u.MoveTiles.Count > 0 && Dist(step.x, step.y) < Dist(u.GetX(), u.GetY())) Run($"tap {step.x} {step.y}", "wait 20");
			}
			EndTurn();
			Frames(30);
		}
		Assert.IsType<MissionVictoryScreen>(ScreenManager.Instance.GetTopScreen());
	}

	/// <summary>Starts on a saved team: the FTUE and the given tutorials done, the normal campaign at next.</summary>
	void StartWith(int next, string[] done, Action<JObject> edit = null)
	{
		BootWith(team => {
			team["name"] = "Hero";
			team["campaign"]["normal"]["next"] = next;
			team["units"] = JObject.Parse("{Fairy: {level: 1, xp: 0}, Wolf: {level: 1, xp: 0}}");
			foreach (var t in done.Append("FTUE")) team["tutorial"]["completed"][t] = true;
			edit?.Invoke(team);
		});
		Run("wait 5", "call HomeScreen.OnButtonCampaign");
	}

	[Fact]
	public void FtueIsPlayedFromAFirstLaunchToItsEndAndResumesAfterARestart()
	{
		// A new player's save resumes the intro stage: Home, the map, then FTUE01 on the board.
		Boot(consent: false);
		Step("FTUE_Tap_Player1", "call GDPR.OnButtonSoundsGood", "wait 5");
		Assert.Contains("Tap on the Adventurer", Run("wait 2", "show"));
		Assert.True(Program.Find("TutorialOverlays/TutorialArrowPrefab(Clone)").activeInHierarchy);
		// Only the avatar's tile is unlocked: a tap elsewhere selects nothing.
		Step("FTUE_Tap_Player1", "tap 2 1");
		Assert.Null(BoardLogic.Instance.GetSelectedUnit());
		Step("FTUE_Tap_Move1", "tap 2 0");
		Step("FTUE_Tap_EndTurn1", "tap 2 1");
		Step("FTUE_Tap_Player2", "call HUDScreen.OnEndTurnButton");
		Step("FTUE_Tap_EndTurn2", "tap 2 1", "tap 2 3");
		Step("FTUE_M1_DefeatWarning", "call HUDScreen.OnEndTurnButton");
		Step("FTUE_M1_End", "call PopupScreen.OnCloseDialog");
		Step("FTUE_Tap_PlayerAttack2", "tap 2 2");
		Step("FTUE_Saga_TapEncounter1", "tap 2 3", "wait 90", "call MissionVictoryScreen.OnButtonClaim");
		Assert.Equal("ftue_m2", (string)Team["tutorial"]["active"]["stage"]);

		Step("FTUE_M2_TapBunny", Node + "14", Play, "wait 20", Next, Next);
		Step("FTUE_M2_BunnyInfo", "tap 3 1");
		Step("FTUE_DragIntro", Tap);
		Step("FTUE_Drag", Tap);
		Step("FTUE_DragOutro", "drag 2 2 3 1");
		Step("FTUE_M2_TapEndTurn1", Tap);
		Step("FTUE_M2_DefeatBunnies", "call HUDScreen.OnEndTurnButton");
		Step("FTUE_M2_Reward", Tap);
		Win();
		Step("FTUE_Unlock_Fairy", "wait 30", "call MissionVictoryScreen.OnButtonClaim", "call UnitUnlock.CloseDialog");
		Step("FTUE_AskName", Next, Next, Next, Next);
		Step("FTUE_Unlock_Fairy2", "call EnterName.OnNameUpdated Hero");
		Assert.Equal("ftue_name", (string)Team["tutorial"]["active"]["stage"]);

		// A restart resumes at the last resume point: Home, the Fairy's second line.
		Engine.Reset();
		Tutorial.Instance = new Tutorial();
		Boot();
		Step("FTUE_Unlock_Fairy2");
		Assert.IsType<HomeScreen>(ScreenManager.Instance.GetTopScreen());
		Step("FTUE_M2_TapTent", Next, Next);
		Step("FTUE_CreatureTent_Tap_Fairy", "call HomeScreen.OnButtonUnits");
		Step("FTUE_CreatureTent_StatsInfo", "call UnitListScreen.OpenUnit Fairy");
		Step("FTUE_CreatureTent_TapHome", Tap, Tap);
		Step("FTUE_M3_Tap_Saga", "call UnitScreen.PopToHome");

		Step("FTUE_M3_TapSummon", "call HomeScreen.OnButtonCampaign", Node + "13", Play);
		Step("FTUE_M3_TapSummonFairy", "call HUDScreen.OnSpawnButton");
		Step("FTUE_M3_TapSummonSquare1", "call UnitWidget.OnClick");
		Step("FTUE_M3_TapSummonSquare2", "tap 1 0");
		Step("FTUE_M3_Dialogue", "call HUDScreen.OnSpawnButton", "wait 20", "call UnitWidget.OnClick", "tap 3 0");
		Step("FTUE_M3_TapStartGame", Next, Next);
		Step("FTUE_M3_TapFairy", "call HUDScreen.OnEndTurnButton");
		Step("FTUE_M3_FairyInfo", "tap 1 0");
		Step("FTUE_M3_TapAttack1", "call PopupScreen.OnCloseDialog");
		Step("FTUE_M3_Wait_SelectedDone2", "tap 1 4");
		Step("FTUE_M3_FairyInfo");
		Step("FTUE_M3_DefeatMission", "call PopupScreen.OnCloseDialog");
		Step("FTUE_M3_Reward", Tap);
		Win();
		Step("FTUE_Unlock_Golem_Dialogue", "wait 30", "call MissionVictoryScreen.OnButtonClaim");
		Step("FTUE_M4_Saga_TapEncounter", Next, Next, Next, Next);
		Assert.NotNull(Team["golem"]);

		Step("FTUE_M4_TapSummon", Node + "12", Play);
		Step("FTUE_M4_TapSummonFairy", "call HUDScreen.OnSpawnButton");
		Step("FTUE_M4_TapSummonSquare", "call UnitWidget.OnClick");
		Step("FTUE_M3_TapStartGame", "tap 2 0");
		Step("FTUE_M3_TapFairy", "call HUDScreen.OnEndTurnButton");
		Step("FTUE_M4_MoveToEmbersource", "tap 2 0");
		Step("FTUE_M4_EmbersourceInfo", "tap 3 1");
		Step("FTUE_M4_TapAttack", "call PopupScreen.OnCloseDialog");
		Step("FTUE_M4_ContinueEncounter", "tap 3 3");
		Step("FTUE_M4_Wait_PlayerCanSpawn", Tap);
		EndTurn();
		Step("FTUE_M4_TapSummonFairy2", "call HUDScreen.OnSpawnButton");
		Step("FTUE_M4_TapSummonSquare2", "call UnitWidget.OnClick");
		Step("FTUE_M4_TapFairyForHeal", "tap 2 0");
		Step("FTUE_M4_FairyHealInfo", "tap 3 1");
		Step("FTUE_M4_HealHurt", "call HUDScreen.OnSkillButton");
		Step("FTUE_M4_CooldownInfo", "tap 3 1");
		Step("FTUE_M5_Saga_Wait", Tap);
		Win();

		Step("FTUE_M5_TapSummon", "wait 30", "call MissionVictoryScreen.OnButtonClaim", Node + "11", Play);
		Step("FTUE_M5_WaitForBleed", "call HUDScreen.OnSpawnButton", "wait 20", "call UnitWidget.OnClick", "tap 1 0", "call HUDScreen.OnEndTurnButton");
		for (int i = 0; i < 8 && Stage == "FTUE_M5_WaitForBleed"; i++) EndTurn();
		var bleeding = M5_WaitForBleed.FindBleeding();
		Step("FTUE_M5_BleedInfo", $"tap {bleeding.GetX()} {bleeding.GetY()}");
		Step("FTUE_M5_Reward", Tap);
		Win();
		Step("FTUE_Unlock_Wolf_Dialogue", "wait 30", "call MissionVictoryScreen.OnButtonClaim", "call UnitUnlock.CloseDialog");
		Step(null, Next, Next);
		Assert.True(Completed("FTUE"));
		Assert.Equal(JTokenType.Null, Team["tutorial"]["active"].Type);
	}

	[Fact]
	public void InMissionTutorialsStartAfterTheBeforeDialogueAndAreSaved()
	{
		StartWith(16, new[] { "CrystalAndTalent", "StonesUnlocked", "Talent2", "UnlockTreant", "Passive", "UnlockEyeMage", "EndNormalCampaign" }, team => {
			team["tree"]["1-hand"] = 1;
			team["equipment"]["rusty_sword"] = new JObject();
			team["player"]["hand1"] = "rusty_sword";
		});
		Run("key F1", "call DebugMenu.GetEnergy", "key F1");
		string[] Enter(int node) => new[] { Node + node, Play, "wait 20", "call DialogueScreen.Close" };
		// Forest01: the Myconi tutorial waits out the spawn turn and the player's turn, until the enemy's turn is over.
		Step("Myconi_Wait_EnemyEnd1", Enter(10));
		EndTurn();
		Frames(5);
		Assert.Equal("Myconi_Wait_EnemyEnd1", Stage);
		EndTurn();
		Step("Myconi_M6_TapMyconi");
		var myconi = BoardLogic.Instance.GetUnits().First(u => u.GetUnitType() == "Myconi");
		Step("Myconi_M6_MyconiInfo", $"tap {myconi.GetX()} {myconi.GetY()}");
		Step(null, Tap, "call HUDScreen.OnButtonQuitMission");
		// Forest03: the crystal's info waits until the AI-spawn dialogue is over.
		Step("Crystal_M7_MissionStart_Wait", Enter(9));
		Step("Crystal_M7_CrystalInfo", "wait 40", "call DialogueScreen.Close");
		Step(null, Tap, "call HUDScreen.OnButtonQuitMission");
		// Forest12 with the Rusty Sword: its skill hits the wolf for 4.
		Step("FTUE_M8_SummoningEnd_Wait", Enter(8));
		EndTurn();
		Step("FTUE_M8_PlayerSkillInfo", "tap 2 0");
		Step("FTUE_M8_UsePlayerSkill", "call HUDScreen.OnSkillButton");
		Step(null, "tap 2 2");
		Assert.Equal(1, BoardLogic.Instance.GetUnitAtTile(2, 2).GetHealth());
		Run("call HUDScreen.OnButtonQuitMission");
		foreach (var (node, tutorial, taps) in new[] { (7, "FastTiles", 1), (6, "SlowTile", 1), (5, "DefendM18", 1), (4, "RuneOfPower", 2), (3, "DamageTile", 1), (2, "DefenseRune", 1), (1, "HealingRune", 1) }) {
			Run(Enter(node).Append("wait 2").ToArray());
			Assert.Equal(tutorial, Tutorial.Instance.GetActiveTutorial()?.GetName());
			Step(null, Enumerable.Repeat(Tap, taps).Append("call HUDScreen.OnButtonQuitMission").ToArray());
		}
		Assert.All(new[] { "Myconi", "Crystal", "SwordSkill", "FastTiles", "SlowTile", "DefendM18", "RuneOfPower", "DamageTile", "DefenseRune", "HealingRune" },
			t => Assert.True(Completed(t), t));
	}

	[Fact]
	public void RewardTutorialsWalkTheTalentTreeEquipmentMarketAndFishing()
	{
		StartWith(6, new[] { "Myconi", "Crystal" });
		// Forest03's first victory starts CrystalAndTalent on the victory screen.
		Step("Talent_M7_Saga_Wait", Node + "9", Play, "wait 20", "call DialogueScreen.Close", "key F1", "call DebugMenu.DebugWin", "key F1");
		Step("Talent_TalentTreeDialogue", "wait 30", "call MissionVictoryScreen.OnButtonClaim", "call ItemUnlock.CloseDialog");
		Step("Talent_M7_TapHome", Next, Next);
		Step("Talent_TalentPointInfo", "call CampaignScreen.PopToHome");
		Step("Talent_TapPlayer", Tap);
		Step("Talent_TapTalentTree", "call HomeScreen.OnButtonPlayer");
		Step("Talent_Tap1Hand", "call PlayerScreen.OnButtonSkillTree");
		Step("Talent_1HandInfo", "press SkillTreeScreen/1-hand");
		Step("Talent_1HandUnlock", Tap);
		Step("Talent_TapBack", "call SkillTreeTooltip.OnUnlock");
		Step("Talent_RustySword_TapMainHand", "call SkillTreeScreen.PopScreen");
		Step("Talent_RustySword_TapSword", "press PlayerScreen/paperdoll/hand1");
		Step("Talent_RustySword_Equip", Card, "wait 2", Tap);
		Step(null, "call EquipmentScreen.OnButtonEquip");
		Assert.Equal("rusty_sword", (string)Team["player"]["hand1"]);
		// Crates open at mission 9: StonesUnlocked starts on Home and buys the item stone.
		Step("Stone_GoldInfo", "key F1", "call DebugMenu.WinNext", "call DebugMenu.WinNext", "call DebugMenu.GetRegular", "key F1", "call PlayerScreen.PopToHome");
		Step("Stone_TapMarket", Tap);
		Step("Market_StoneInfo", "call HomeScreen.OnButtonCrates");
		Step("Market_BuyItemStone", "call PopupScreen.OnCloseDialog");
		Step("Market_ItemUnlock_Info", "press CratesScreen/items/BuyButton");
		Step("Market_ItemUnlock_LeaveForXP", Tap);
		Step(null, "call ItemUnlock.CloseDialog");
		// A talent point on the campaign map starts Talent2: the chest talent, then the stone's vest.
		Step("Talent2_Saga_TapHome", "call CratesScreen.PopToHome", "key F1", "call DebugMenu.GetSkillPoints", "key F1", "call HomeScreen.OnButtonCampaign");
		Step("Talent2_TalentPointInfo", "call CampaignScreen.PopToHome");
		Step("Talent2_TapPlayer", Tap);
		Step("Talent2_TapTalentTree", "call HomeScreen.OnButtonPlayer");
		Step("Talent2_TapChest", "call PlayerScreen.OnButtonSkillTree");
		Step("Talent2_ChestUnlock", "press SkillTreeScreen/chest");
		Step("Talent2_TapBack", "call SkillTreeTooltip.OnUnlock");
		Step("Talent2_Chest_TapChest", "call SkillTreeScreen.PopScreen");
		Step("Talent2_Chest_WaitEquipButton", "press PlayerScreen/paperdoll/chest");
		Step("Talent2_Chest_Equip", Card);
		Step(null, "call EquipmentScreen.OnButtonEquip");
		Assert.Equal("leather_vest", (string)Team["player"]["chest"]);
		// Fishing opens at mission 12 and starts on Home.
		Run("key F1", "call DebugMenu.WinNext", "call DebugMenu.WinNext", "call DebugMenu.WinNext", "key F1", "call PlayerScreen.PopToHome");
		Assert.Equal("Passive", Tutorial.Instance.GetActiveTutorial().GetName());
		Step("FTUE_Passive_TapPassive", Next, Next);
		Step("FTUE_Passive_IncomeInfo", "call HomeScreen.OnButtonPassive");
		Step("FTUE_Passive_TapIncome", "call PopupScreen.OnCloseDialog");
		Step("FTUE_Passive_CollectInfo", "call PassiveIncomeScreen.OnButtonStartRegular");
		Step("FTUE_Passive_SwitchInfo", Tap);
		Step(null, Tap);
		Assert.Equal("regular", (string)Team["passive"]["type"]);
		Assert.All(new[] { "CrystalAndTalent", "StonesUnlocked", "Talent2", "Passive" }, t => Assert.True(Completed(t), t));
	}

	[Fact]
	public void VictoryUnlocksPlayTheirDialogueAndTheCampaignsEndResumesAfterARestart()
	{
		StartWith(8, new[] { "Myconi", "Crystal", "CrystalAndTalent", "SwordSkill", "StonesUnlocked", "Talent2", "FastTiles", "Passive" });
		Step("FTUE_M11_end_Saga_Wait", Node + "7", Play, "wait 20", "call DialogueScreen.Close", "key F1", "call DebugMenu.DebugWin", "key F1");
		Step("FTUE_Unlock_Treant_Dialogue", "wait 30", "call MissionVictoryScreen.OnButtonClaim", "call UnitUnlock.CloseDialog");
		Step(null, Next, Next);
		// Mage09, the last mission: its win dialogue, then the victory screen starts UnlockEyeMage.
		Run(Enumerable.Repeat("call DebugMenu.WinNext", 6).Prepend("key F1").Append("key F1").ToArray());
		Step(null, Node + "0", Play, "wait 20", "key F1", "call DebugMenu.DebugWin", "key F1", "wait 5");
		Assert.True(ScreenManager.Instance.DialogueScreen.IsVisible());
		Step("FTUE_M52_end_Saga_Wait", Next, Next);
		Step("FTUE_Unlock_EyeMage_Dialogue", "wait 30", "call MissionVictoryScreen.OnButtonClaim", "call UnitUnlock.CloseDialog");
		Step(null, Next, Next);
		// The hard campaign is open: EndNormalCampaign starts on the next screen and is resumed on the map after a restart.
		Step("EndNormalCampaign", "call CampaignScreen.PopToHome");
		Assert.Equal("wait", (string)Team["tutorial"]["active"]["stage"]);
		Engine.Reset();
		Tutorial.Instance = new Tutorial();
		Boot();
		Step("EndNormalCampaignDialogue");
		Step(null, Next, Next, Next, Next);
		Assert.All(new[] { "UnlockTreant", "UnlockEyeMage", "EndNormalCampaign" }, t => Assert.True(Completed(t), t));
	}

	[Fact]
	public void DialogueTypesEachLinePlacesItsSpeakerAndClosesOnSkipOrBack()
	{
		var all = new[] { "Myconi", "Crystal", "CrystalAndTalent", "SwordSkill", "StonesUnlocked", "Talent2", "FastTiles", "UnlockTreant", "Passive", "SlowTile",
			"DefendM18", "RuneOfPower", "DamageTile", "HealingRune", "DefenseRune", "UnlockEyeMage", "EndNormalCampaign" };
		StartWith(16, all);
		var dialogue = ScreenManager.Instance.DialogueScreen;
		TMPro.TextMeshProUGUI Text(string side) => Program.Find("DialogueScreen/Canvas/" + side + "Panel/Dialogue/Text").GetComponent<TMPro.TextMeshProUGUI>();
		// Forest01_before: the Myconi speaks on the left, typed letter by letter; the button finishes the line.
		Run(Node + "10", Play, "wait 5");
		for (int i = 0; i < 60 && Text("Left").text == ""; i++) Frames(1);
		Assert.True(Text("Left").text.Length < 26 && "Spores! Spores everywhere!".StartsWith(Text("Left").text));
		Run(Next);
		Assert.Equal("Spores! Spores everywhere!", Text("Left").text);
		Assert.Equal("myconi(Clone)", Program.Find("DialogueScreen/Left/UnitMarker").transform.GetChild(0).name);
		// The next press moves on: the Fairy answers on the right, her model on the 3D UI layer.
		Run(Next);
		var fairy = Program.Find("DialogueScreen/Right/UnitMarker").transform.GetChild(0).gameObject;
		Assert.Equal(("fairy(Clone)", 10), (fairy.name, fairy.layer));
		Assert.Contains("RightPanel/Name: FAIRY", Run("show"));
		// Back closes the dialogue, not the mission: no pause menu.
		Run("key Escape", "wait 2");
		Assert.False(dialogue.IsVisible());
		Assert.False(ScreenManager.Instance.HUDScreen.IsPauseMenuVisible());
		// Forest12_before names the player; skip closes it.
		Run("call HUDScreen.OnButtonQuitMission", Node + "8", Play, "wait 5", Next, Next, Next);
		Assert.Equal("Try your new sword on that wolf, Hero!", Text("Right").text);
		Run("call DialogueScreen.Close");
		Assert.False(dialogue.IsVisible());
		// Forest03: the crystal speaks under its own speaker name once its delay is over.
		Run("call HUDScreen.OnButtonQuitMission", Node + "9", Play, "wait 5", "call DialogueScreen.Close", "wait 40");
		Assert.Contains("Name: CORRUPT LEY CRYSTAL", Run("show"));
		// Home: the Golem is ready a day after meeting him, with his own line.
		Run("call DialogueScreen.Close", "call HUDScreen.OnButtonQuitMission", "key F1", "call DebugMenu.MeetGolem", "call DebugMenu.TimeTravel 86400", "key F1", "call CampaignScreen.PopToHome");
		Assert.Contains("I am ready. Summon me", Run("wait 40", Next, "show"));
		Assert.True((bool)Team["golem_ready"]);
		// A sequence the data lacks closes at once and still calls back.
		bool done = false;
		ScreenManager.Instance.PlayDialogue("no_such_sequence", () => done = true);
		Assert.True(done && !dialogue.IsVisible());
	}
}
