/*
 * Checks the meta screens for a player past the tutorials. Each test starts through StartPastFtue,
 * which skips the tutorials and completes the normal campaign through debug-menu calls, then runs
 * the test's own extra commands and refreshes Home. The tests drive screens with call, press and
 * wait commands, and read labels, activity and the save on disk. Text and Active find objects by
 * path through Program.Find, which throws when nothing is there. Time-based features are moved
 * forward with the debug Time Travel call, and a few checks accept two clock readings because a
 * second may pass between steps.
 */
using System.Linq;
using FMODUnity;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>Home, header and the meta screens, each from the start past the FTUE.</summary>
public class MetaTests : GameTest
{
	static ScreenManager SM => ScreenManager.Instance;
	static string Text(string path) => Program.Find(path).GetComponent<TextMeshProUGUI>().text;
	/// <summary>
	/// Uses activeInHierarchy, so an object under an inactive parent counts as hidden.
	/// </summary>
	static bool Active(string path) => Program.Find(path).activeInHierarchy;

	/// <summary>Starts a player with every tutorial done and the normal campaign complete, on Home.</summary>
	void StartPastFtue(params string[] more)
	{
		BootAtHome();
		// The caller's extra commands run after the cheats and before the refresh; each caller
		// wraps its debug calls in its own F1 pair. The 20 frames after OnRefresh let Home redraw
		// before the check.
		Run(new[] { "key F1", "call DebugMenu.SkipAllTutorial", "call DebugMenu.CompleteNormalCampaign", "key F1" }.Concat(more).Concat(new[] { "call HomeScreen.OnRefresh", "wait 20" }).ToArray());
		Assert.Same(SM.HomeScreen, SM.GetTopScreen());
	}

	[Fact]
	public void HomeButtonsOpenTheirScreensLinksAndPips()
	{
		Application.OpenedURLs.Clear();
		StartPastFtue("key F1", "call DebugMenu.GetRegular", "call DebugMenu.MeetGolem", "key F1");
		Assert.True(Active("HomeScreen/bg_pieces/passive_button") && Active("HomeScreen/bg_pieces/market_button"));
		Assert.True(Active("HomeScreen/bg_pieces/market_button/pip") && Active("HomeScreen/bg_pieces/units_button/pip"));
		Assert.False(Active("HomeScreen/bg_pieces/player_button/pip"));

		// Each Home button must push its own screen, and PopScreen must return to Home.
		foreach (var (button, screen) in new (string, UIScreen)[] { ("Player", SM.PlayerScreen), ("SkillTree", SM.SkillTreeScreen),
			("Units", SM.UnitListScreen), ("Campaign", SM.CampaignScreen), ("Crates", SM.CratesScreen), ("Passive", SM.PassiveIncomeScreen),
			("DebugMissions", SM.DebugMissionScreen) }) {
			Run("call HomeScreen.OnButton" + button, "wait 2");
			Assert.Same(screen, SM.GetTopScreen());
			Run("call UIScreen.PopScreen", "wait 2");
			Assert.Same(SM.HomeScreen, SM.GetTopScreen());
		}
		// Three of these four calls open links, while Options shows the settings panel instead.
		// The third link, from Feedback, ends with a tilde and the device id.
		Run("call HomeScreen.OnButtonOptions", "call HomeScreen.OnButtonPrivacyPolicy", "call HomeScreen.OnButtonTermsOfUse", "call HomeScreen.OnButtonFeedback");
		Assert.True(Active("HomeScreen/settings"));
		Assert.Equal(3, Application.OpenedURLs.Count);
		Assert.EndsWith("~" + SystemInfo.deviceUniqueIdentifier, Application.OpenedURLs[2]);
	}

	[Fact]
	public void HeaderShowsCurrenciesAndItsPopupsTheLiveFoodCountdown()
	{
		StartPastFtue("key F1", "call DebugMenu.GetRegular", "call DebugMenu.GetPlayerXP", "key F1");
		// Gold is shown with a thousands separator; Get Player XP brings the player level to 2.
		Assert.Equal(("10,000", "30", "1", "2"), (Text("Header/Regular/Text"), Text("Header/Energy/Text"), Text("Header/UnitXP/Text"), Text("Header/PlayerLevel/Level")));
		Run("call Header.OnButtonGold");
		Assert.Equal("GOLD", Text("PopupScreen/Title"));
		Run("call PopupScreen.OnCloseDialog", "call Header.OnButtonUnitXP");
		Assert.Equal("TALENT POINTS", Text("PopupScreen/Title"));
		// OnButtonPlayer is called twice, and the player screen is still the one on top.
		Run("call PopupScreen.OnCloseDialog", "call Header.OnButtonPlayer", "wait 2", "call Header.OnButtonPlayer");
		Assert.Same(SM.PlayerScreen, SM.GetTopScreen());
		Run("call UIScreen.PopScreen");

		// Spend food, then the popup counts down to the next point and time refills it.
		Energy.Consume("campaign", 10, ServerTime.Get());
		Run("call Header.OnButtonEnergy", "wait 1");
		Assert.Matches(@"\+ 1 Food in (5:00|4:59)$", Text("PopupScreen/Description")); // the clock may tick meanwhile
		Run("key F1", "call DebugMenu.TimeTravel 60", "key F1", "wait 1");
		Assert.Matches(@"\+ 1 Food in (4:00|3:59)$", Text("PopupScreen/Description"));
		Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.TimeTravel 600", "key F1", "pause", "resume");
		Assert.Equal("22", Text("Header/Energy/Text"));
	}

	[Fact]
	public void GolemCountdownEndsInGolemReady()
	{
		StartPastFtue("key F1", "call DebugMenu.MeetGolem", "key F1");
		// Meet Golem sets the golem 24 hours ahead; the pattern allows one second to pass.
		Assert.Matches("^(24:00:00|23:59:59)$", Text("HomeScreen/golem/counter/text"));
		Run("call GolemWidget.OnClicked", "wait 2");
		Assert.Equal("GOLEM", Text("UnitScreen/Banner/title"));
		Assert.Matches("^He'll be ready in (24:00:00|23:59:59)$", Text("UnitScreen/GolemCounter/text"));

		// Travelling a day ahead makes the golem ready: the widget goes away, the save marks it
		// ready and a dialogue opens.
		Run("call UIScreen.PopToHome", "key F1", "call DebugMenu.TimeTravel 86400", "key F1", "wait 2");
		Assert.False(Active("HomeScreen/golem"));
		Assert.True((bool)Team["golem_ready"]);
		Assert.True(SM.DialogueScreen.IsVisible());
		Run("call DialogueScreen.Close", "call HomeScreen.OnButtonUnits", "call UnitListScreen.OpenUnit Golem", "wait 2");
		Assert.False(SM.DialogueScreen.IsVisible());
		Assert.False(Active("UnitScreen/GolemCounter"));
	}

	[Fact]
	public void CreatureListUnitScreenLevelUpAndPaging()
	{
		StartPastFtue("key F1", "call DebugMenu.MeetGolem", "call DebugMenu.GetPlayerXP", "key F1");
		Run("call HomeScreen.OnButtonUnits", "wait 2");
		// Only Golem is owned, and six other units are listed as not found.
		Assert.Equal(1, Program.Find("UnitListScreen/Scroll View/Viewport/Content/Owned").transform.childCount);
		Assert.Equal(6, Program.Find("UnitListScreen/Scroll View/Viewport/Content/NotFound").transform.childCount);

		Run("call UnitListScreen.OpenUnit Golem", "wait 2");
		Assert.Equal(("GOLEM", "4"), (Text("UnitScreen/Banner/title"), Text("UnitScreen/spawn/Text")));
		Assert.Equal("18", Text("UnitScreen/StatsGroup/Health/stat"));
		Assert.False(Active("UnitScreen/Locked"));
		Assert.Equal("golem", Program.Find("UnitScreen/RealUnit/UnitMarker").transform.GetChild(0).name.Replace("(Clone)", ""));
		Assert.Empty(Team["pips"]["units"]);

		// No unit XP: refused with a message; with it, the level rises up to the player level only.
		Run("call UnitScreen.OnButtonLevelUp");
		Assert.Equal("Not enough unit xp", Text("PopupScreen/Title"));
		// Get Unit XP gives 100. The first level-up costs 10 and reaches level 2, leaving 90; the
		// second press stops because the unit may not pass the player level 2.
		Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.GetUnitXP", "key F1", "call UnitScreen.OnButtonLevelUp", "call UnitScreen.OnButtonLevelUp");
		Assert.Equal(2, (int)Team["units"]["Golem"]["level"]);
		Assert.Equal(90, (int)Team["inventory"]["unitxp"]);

		// Paging: Golem, then the not-found units a stone can give (Myconi, Skeleton), wrapping round.
		Run("call UnitScreen.OnButtonRight", "wait 1");
		Assert.Equal("MYCONI", Text("UnitScreen/Banner/title"));
		Assert.True(Active("UnitScreen/Locked"));
		// Going left twice from Myconi passes Golem and wraps round to the end of the list,
		// Skeleton.
		Run("call UnitScreen.OnButtonLeft", "wait 1", "call UnitScreen.OnButtonLeft", "wait 1");
		Assert.Equal("SKELETON", Text("UnitScreen/Banner/title"));
	}

	[Fact]
	public void EquipmentSlotPreviewEquipUnequipAndStats()
	{
		// All items are owned, but the hand slot stays locked until Unlock Tree is used.
		StartPastFtue("key F1", "call DebugMenu.GetAllItems", "key F1");
		Run("call HomeScreen.OnButtonPlayer", "wait 2");
		Run("press PlayerScreen/paperdoll/hand1", "wait 2");
		Assert.Equal("OUTFIT SLOT LOCKED", Text("EquipmentScreen/Locked/title"));
		Assert.False(Active("EquipmentScreen/EquipButton"));

		Run("call UIScreen.PopScreen", "key F1", "call DebugMenu.UnlockTree", "key F1", "wait 1", "press PlayerScreen/paperdoll/hand1", "wait 2");
		// Tapping the first listed item previews it on the avatar without writing the save.
		Run("press EquipmentScreen/noscroll/EquipmentWidgetPrefab(Clone)", "wait 2");
		Assert.Equal(("RUSTY SWORD", "PREVIEW"), (Text("EquipmentScreen/Info/Name"), Text("EquipmentScreen/Info/Status")));
		var props = SM.PlayerAvatar.Player.GetComponent<PlayerProps>();
		Assert.Contains(props.GetComponentsInChildren<Transform>(true), t => t.name.StartsWith("rusty_sword"));
		Assert.Equal("", (string)Team["player"]["hand1"]);

		Run("call EquipmentScreen.OnButtonEquip", "wait 2");
		// Equipping clears the item's pip, writes the slot and returns to the player screen.
		Assert.DoesNotContain("rusty_sword", Team["pips"]["items"].Values<string>());
		Assert.Same(SM.PlayerScreen, SM.GetTopScreen());
		Assert.Equal("rusty_sword", (string)Team["player"]["hand1"]);
		Run("call PlayerScreen.OnButtonToggleStats", "wait 30");
		Assert.Equal(("4", "SLASH"), (Text("PlayerScreen/PlayerStats/Damage/stat"), Text("PlayerScreen/PlayerStats/Skill/TextStack/SkillName")));

		Run("call PlayerScreen.OnButtonToggleStats", "wait 30", "press PlayerScreen/paperdoll/hand1", "wait 2", "call EquipmentScreen.OnButtonUnequip", "call EquipmentScreen.OnButtonEquip");
		Assert.Equal("", (string)Team["player"]["hand1"]);

		// Left in stats mode, the screen is put back in outfit mode when Talent2 points at the player.
		Run("call PlayerScreen.OnButtonToggleStats", "wait 30", "call PlayerScreen.PopToHome");
		((JObject)BoardLogic.TeamDoc["tutorial"]["completed"]).Remove("Talent2");
		Run("key F1", "call DebugMenu.GetSkillPoints", "key F1", "call HomeScreen.OnButtonCampaign", "wait 2", "call CampaignScreen.PopToHome", "wait 2",
			"call TutorialOverlays.OnButtonPressed", "wait 2", "call HomeScreen.OnButtonPlayer", "wait 2");
		Assert.Equal("Talent2_TapTalentTree", Tutorial.Instance.GetActiveTutorial().GetCurrentStage().GetName());
		var paperdoll = Program.Find("PlayerScreen/paperdoll").GetComponent<RectTransform>();
		// Outfit mode means the paperdoll shows at x 0, the stats are hidden and the toggle reads
		// STATS.
		Assert.Equal((true, 0f, false, "STATS"), (paperdoll.gameObject.activeInHierarchy, paperdoll.anchoredPosition.x, Active("PlayerScreen/PlayerStats"), Text("PlayerScreen/StatsButton/text")));
	}

	[Fact]
	public void TalentTreeUnlocksATierWithAPointOnly()
	{
		StartPastFtue();
		Run("call HomeScreen.OnButtonSkillTree", "wait 2");
		// No points in the 1-hand node yet, and the chest frame stays off until a node is opened.
		Assert.Equal("0/2", Text("SkillTreeScreen/1-hand/amount"));
		Assert.False(Active("SkillTreeScreen/chest/frame"));

		// Without a talent point: a message, nothing spent.
		Run("press SkillTreeScreen/1-hand", "wait 2");
		Assert.Equal("SWORD NODE", Text("SkillTreeScreen/tooltip/movable/panel/title"));
		Run("call SkillTreeTooltip.OnUnlock");
		Assert.Equal("TALENT POINTS", Text("PopupScreen/Title"));
		Assert.Empty(Team["tree"]);

		// Get Skill Points gives 100, so this unlock goes through.
		Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.GetSkillPoints", "key F1", "press SkillTreeScreen/1-hand", "call SkillTreeTooltip.OnUnlock");
		var anim = Program.Find("SkillTreeScreen/1-hand").GetComponent<Animator>();
		Assert.Equal(("skill_node_unlock", true), (anim.CurrentState, anim.enabled));
		Assert.Equal(1, (int)Team["tree"]["1-hand"]);
		// One point spent: the node reads 1/2 and 99 of the 100 points remain. The header's UnitXP
		// label shows the same 99, so it counts talent points.
		Assert.Equal(("1/2", "99", "99"), (Text("SkillTreeScreen/1-hand/amount"), Text("SkillTreeScreen/SkillPoints/Text"), Text("Header/UnitXP/Text")));
		Assert.True(Active("SkillTreeScreen/chest/frame"));
		Run("wait 30");
		// Once the unlock animation has run, its animator is turned off.
		Assert.False(anim.enabled);

		// Tier 2 needs player level 3: the tooltip says so, and unlocking anyway spends nothing.
		Run("press SkillTreeScreen/1-hand", "wait 2");
		Assert.Equal("Reach Player Level 3 to unlock Tier 2", Text("SkillTreeScreen/tooltip/movable/panel/unlock_level_7/desc"));
		Assert.False(Active("SkillTreeScreen/tooltip/movable/panel/button"));
		Run("call SkillTreeTooltip.OnUnlock");
		// Both the node count and the skill points stay where they were.
		Assert.Equal((1, 99), ((int)Team["tree"]["1-hand"], (int)Team["inventory"]["skillpoint"]));
	}

	[Fact]
	public void StoneMarketBuysForGoldBreaksTheStoneAndShowsTheUnlock()
	{
		StartPastFtue();
		Run("call HomeScreen.OnButtonCrates", "wait 2");
		// Unit stones cost 150 gold and item stones 100; with no gold, buying opens the gold popup
		// and gives nothing.
		Assert.Equal(("150", "100"), (Text("CratesScreen/units/BuyButton/Cost"), Text("CratesScreen/items/BuyButton/Cost")));
		Run("press CratesScreen/units/BuyButton");
		Assert.Equal("GOLD", Text("PopupScreen/Title"));
		Assert.Empty(Team["units"]);

		var log = Run("call PopupScreen.OnCloseDialog", "key F1", "call DebugMenu.GetRegular", "key F1", "press CratesScreen/items/BuyButton", "wait 2");
		Assert.Same(SM.StoneBreakScreen, SM.GetTopScreen());
		// 10,000 gold minus the 100 that the item stone costs.
		Assert.Equal(9900, (int)Team["inventory"]["regular"]);
		Assert.NotNull(Team["equipment"]["leather_vest"]);
		// The two effect names may be printed in either batch, so the outputs of both are joined
		// before the checks.
		log += Run("wait 60");
		Assert.Contains("StoneOpenBuild", log);
		Assert.Contains("StoneOpenBurst", log);
		Assert.Same(SM.CratesScreen, SM.GetTopScreen());
		Assert.Equal("LEATHER VEST UNLOCKED", Text("ItemUnlock/BannerBig/title"));
		// The second item stone gives the last item; the empty stone then shows "own everything".
		Run("call ItemUnlock.CloseDialog", "press CratesScreen/items/BuyButton", "wait 60");
		Assert.Equal("WOODEN SHIELD UNLOCKED", Text("ItemUnlock/BannerBig/title"));
		Run("call ItemUnlock.CloseDialog");
		Assert.False(Active("CratesScreen/items/BuyButton"));
		Assert.True(Active("CratesScreen/items/OwnEverything") && Active("CratesScreen/units/BuyButton"));

		Utils.InitRandLogic(1); // rolls a unit, not unit XP
		Run("press CratesScreen/units/BuyButton", "wait 60");
		// No unit was owned before this, so the first unit in the save is the one just rolled.
		Assert.Equal(((JProperty)Team["units"].First).Name.ToUpper() + " UNLOCKED", Text("UnitUnlock/BannerBig/title"));
		Run("call UnitUnlock.CloseDialog");
		Assert.False(SM.UnitUnlock.IsVisible());
	}

	[Fact]
	public void FishingStartsRunsAndCollectsIntoTheHeader()
	{
		StartPastFtue();
		Run("call HomeScreen.OnButtonPassive", "wait 2");
		Assert.Equal("Fishing time: 1 min/Gold", Text("PassiveIncomeScreen/CoinsPanel/FishingTime"));
		Assert.Equal("Fishing time: 1 hr/Talent Point", Text("PassiveIncomeScreen/TalentPanel/FishingTime"));

		Run("call PassiveIncomeScreen.OnButtonStartRegular", "key F1", "call DebugMenu.TimeTravel 150", "key F1", "wait 2");
		// 150 s at one gold per minute gives 2 gold, with 30 s left to the third.
		Assert.Equal("2", Text("PassiveIncomeScreen/CoinsPanel/total_fished/num"));
		Assert.Matches("^(30|29) s$", Text("PassiveIncomeScreen/CoinsPanel/Next/NextInTime"));
		Assert.Equal("SWITCH", Text("PassiveIncomeScreen/TalentPanel/StartButton/caption"));
		Run("call PassiveIncomeScreen.OnButtonCollect");
		Assert.Equal(("GOLD EARNED", "2"), (Text("ItemUnlock/BannerBig/title"), Text("ItemUnlock/Image/Amount")));
		Run("call ItemUnlock.CloseDialog", "wait 30");
		Assert.Equal("2", Text("Header/Regular/Text"));
		Assert.Equal(2, (int)Team["inventory"]["regular"]);

		// 9000 s at one talent point per hour gives two whole points, and the panel reads MAX;
		// collecting them puts 2 in the header.
		Run("call PassiveIncomeScreen.OnButtonStartSkillPoints", "key F1", "call DebugMenu.TimeTravel 9000", "key F1", "wait 1");
		Assert.Equal("MAX", Text("PassiveIncomeScreen/TalentPanel/Next/NextInTime"));
		Run("call PassiveIncomeScreen.OnButtonCollect", "call ItemUnlock.CloseDialog");
		Assert.Equal("2", Text("Header/UnitXP/Text"));
	}

	[Fact]
	public void OptionsSwitchesSaveAndMuteAndPauseSendsNotificationsWhenAllowed()
	{
		ALVIVELAnalytics.Helios.Recorded.Clear();
		StartPastFtue();
		Run("call HomeScreen.OnButtonOptions");
		// Toggling both switches writes false to the save and mutes the music and sound-effect
		// buses.
		Run("call HomeScreen/settings/dialog/MusicSwitch/SwitchYesNo.Toggle", "call HomeScreen/settings/dialog/SFXSwitch/SwitchYesNo.Toggle");
		Assert.Equal((false, false), ((bool)Team["options"]["music"], (bool)Team["options"]["sfx"]));
		Assert.True(RuntimeManager.BusMuted["bus:/Bus_Music"] && RuntimeManager.BusMuted["bus:/Bus_SoundEffects"]);

		// Pausing schedules the reminder, and resuming clears the scheduled notifications.
		Run("pause");
		Assert.Contains(LocalNotification.Scheduled, n => n.Title == "The World Needs You!");
		Run("resume");
		Assert.Empty(LocalNotification.Scheduled);
		// After the first game event, pause and resume add one gameClose and then one gameLaunch.
		Assert.Equal(new[] { "gameClose", "gameLaunch" }, ALVIVELAnalytics.Helios.Recorded.Select(e => e.Name).Where(n => n.StartsWith("game")).Skip(1));

		// With notifications off, a pause schedules nothing.
		Run("call HomeScreen/settings/dialog/NotificationsSwitch/SwitchYesNo.Toggle", "call HomeScreen/settings/OptionsWidget.Hide", "pause");
		Assert.False((bool)Team["options"]["notifications"]);
		Assert.Empty(LocalNotification.Scheduled);
	}

	[Fact]
	public void EnterNameRefusesAnEmptyNameThenSavesAndShowsOne()
	{
		StartPastFtue();
		Run("key F1", "call DebugMenu.KeyEnterName", "key F1");
		// OK with the field empty keeps the dialog up and writes no name.
		Run("call EnterName.OnOk");
		Assert.True(SM.EnterName.gameObject.activeSelf);
		Assert.Null(Team["name"]);

		Run("type EnterName/InputField Hero", "call EnterName.OnOk", "call HomeScreen.OnRefresh");
		Assert.False(SM.EnterName.gameObject.activeSelf);
		Assert.Equal("Hero", (string)Team["name"]);
		// The Home banner shows the name upper-cased.
		Assert.Equal("HERO", Text("HomeScreen/bg_pieces/player_button/Banner/text"));
	}
}
