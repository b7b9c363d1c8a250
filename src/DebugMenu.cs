/*
 * Builds a developer cheat panel and routes each of its buttons to game systems. In dev builds
 * Start instantiates one prefab button per cheat into four parent columns and wires each click to
 * a handler. Most handlers change the team document through Rewards, Campaign, ServerTime or
 * BoardLogic, save it with SaveTeamDoc, and then refresh the header or the screen on top of
 * ScreenManager's stack. Toggle buttons are kept as fields so their label can be rewritten after
 * the state changes. The panel is shown by activating its own GameObject, and while visible it
 * locks the tutorial pause button and shows the active tutorial stage and the device ids.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using System;

public class DebugMenu : MonoBehaviour
{
	/// <summary>
	/// Mirrors the active state of this GameObject; ShowHide flips it.
	/// </summary>
	bool _visible = false;
	public GameObject Buttons;
	public GameObject Buttons2;
	public GameObject Buttons3;
	public GameObject Buttons4;
	public GameObject DebugButtonPrefab;
	public GameObject GraphicsSettings;
	TextMeshProUGUI _tutorial;
	TextMeshProUGUI _kochavaID;
	TextMeshProUGUI _userID;
	public static DebugMenu Instance;
	GameObject _noAIButton;
	GameObject _dragThresholdButton;
	GameObject _oneTapControls;
	GameObject _selPredict;
	/// <summary>
	/// Two-state switch for ToggleDragThreshold: 0 (the initial value) means the fixed 5-pixel
	/// threshold is in use, 1 means the millimetre-based one.
	/// </summary>
	int _dragThreshold;

	/// <summary>
	/// Instance is assigned at construction rather than in Awake, so ScreenManager can reach the
	/// menu through it even if this object has never been active.
	/// </summary>
	public DebugMenu()
	{
		Instance = this;
	}

	void Start()
	{
		// Cheat buttons exist only in dev builds; other builds still get the tutorial label lookup
		// below.
		if (BuildConfig.IsDev) {
			CreateButton("Reset TeamDoc", ResetTeamDoc);
			CreateButton("Skip Tutorial", SkipTutorial);
			CreateButton("Skip All Tutorial", SkipAllTutorial);
			CreateButton("Get All Units", GetAllUnits);
			CreateButton("Get All Items", GetAllItems);
			CreateButton("Get 1000 Energy", GetEnergy);
			CreateButton("Get 10,000 Gold", GetRegular);
			CreateButton("Get 100 Player XP", GetPlayerXP);
			CreateButton("Get 100 Unit XP", GetUnitXP);
			CreateButton("Get 100 Skill Points", GetSkillPoints);

			CreateButton("Complete Normal Campaign", CompleteNormalCampaign, Buttons2);
			CreateButton("Unlock Tree", UnlockTree, Buttons2);
			// Each lambda captures its own constant, so the three buttons advance server time by
			// 60, 3600 and 28800 seconds.
			CreateButton("Time Travel 1min", () => TimeTravel(60), Buttons2);
			CreateButton("Time Travel 1h", () => TimeTravel(3600), Buttons2);
			CreateButton("Time Travel 8h", () => TimeTravel(3600 * 8), Buttons2);
			CreateButton("Test Movement", CheatTestMovement, Buttons2);
			// Buttons whose label changes with state are kept in fields so the toggle handlers can
			// relabel them.
			_noAIButton = CreateButton("No AI", ToggleNoAI, Buttons2);
			CreateButton("Toggle HUD", ToggleHUD, Buttons2);
			_dragThresholdButton = CreateButton("Drag Thr", ToggleDragThreshold, Buttons2);

			CreateButton("Play Replay", PlayReplay, Buttons3);
			CreateButton("Share Replay", ShareReplay, Buttons3);
			CreateButton("Share TeamDoc", ShareTeamDoc, Buttons3);
			CreateButton("Draw Influence", DrawInfluence, Buttons3);
			CreateButton("God Mode", GodMode, Buttons3);
			_oneTapControls = CreateButton("2-tap controls", OneTap, Buttons3);
			_selPredict = CreateButton("No Selection predict", SelectionPredict, Buttons3);
			CreateButton("Debug Win", DebugWin, Buttons3);

			CreateButton("Missions", OnButtonDebugMissions, Buttons4);
			CreateButton("Test Coins", OnSpawnCoins, Buttons4);
			CreateButton("Test Skill Points", OnSpawnSkillPoints, Buttons4);
			CreateButton("Win Next", WinNext, Buttons4);
			CreateButton("Meet Golem", MeetGolem, Buttons4);
			CreateButton("Enter Name", KeyEnterName, Buttons4);
			CreateButton("Notifications", TestNotifications, Buttons4);
			CreateButton("Debug Names", ShowDebugNames, Buttons4);
		}
		_tutorial = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Tutorial");
	}

	/// <summary>
	/// Runs only while the panel is active; shows "tutorialName:stageName" for the running
	/// tutorial, or clears the label when none is active.
	/// </summary>
	void Update()
	{
		var tut = Tutorial.Instance.GetActiveTutorial();
		if (tut != null) {
			_tutorial.SetText(tut.GetName() + ":" + tut.GetCurrentStage().GetName());
		}
		else {
			_tutorial.SetText("");
		}
	}

	/// <summary>
	/// Expects the prefab to have a child named Text that carries a TextMeshProUGUI.
	/// </summary>
	void SetButtonLabel(GameObject button, string label)
	{
		button.transform.Find("Text").GetComponent<TextMeshProUGUI>().SetText(label);
	}

	/// <summary>
	/// Instantiates DebugButtonPrefab under parent, falling back to the Buttons column when none is
	/// given, labels it and adds func as a click listener. It returns the new button so callers can
	/// relabel it later.
	/// </summary>
	GameObject CreateButton(string label, UnityEngine.Events.UnityAction func, GameObject parent = null)
	{
		if (parent == null) {
			parent = Buttons;
		}
		var button = UnityEngine.Object.Instantiate(DebugButtonPrefab, parent.transform);
		SetButtonLabel(button, label);
		button.GetComponent<Button>().onClick.AddListener(func);
		return button;
	}

	public void ShowHide()
	{
		Show(!_visible);
	}

	/// <summary>
	/// Activates or deactivates the whole panel and holds the tutorial pause-button lock for as
	/// long as it is visible. The two id labels are looked up once, on the first call, and their
	/// text is rewritten on every call, including when hiding.
	/// </summary>
	public void Show(bool visible)
	{
		_visible = visible;
		gameObject.SetActive(_visible);
		Tutorial.Instance.PauseButtonLock = visible;
		if (_kochavaID == null) {
			_kochavaID = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "kochava_id");
			_userID = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "user_id");
		}
		_kochavaID.SetText("Kochava: " + Kochava.Tracker.GetDeviceId());
		_userID.SetText("User: " + SystemInfo.deviceUniqueIdentifier);
	}

	public void CheatTestMovement()
	{
		BoardLogic.Instance.SetCheatMovement();
	}

	public void DrawInfluence()
	{
		ScreenManager.Instance.HUDScreen.DrawInfluence();
	}

	public void GodMode()
	{
		BoardLogic.Instance.ToggleGodMode();
	}

	/// <summary>
	/// The label is chosen from the state read back after the toggle, not from the state before it.
	/// </summary>
	public void OneTap()
	{
		BoardLogic.Instance.ToggleOneTap();
		if (BoardLogic.Instance.IsTwoTap()) {
			SetButtonLabel(_oneTapControls, "1-tap controls");
		}
		else {
			SetButtonLabel(_oneTapControls, "2-tap controls");
		}
	}

	public void SelectionPredict()
	{
		BoardLogic.Instance.ToggleSelectionPredict();
		if (BoardLogic.Instance.IsSelectionPredict()) {
			SetButtonLabel(_selPredict, "No Selection Predict");
		}
		else {
			SetButtonLabel(_selPredict, "Selection Predict");
		}
	}

	public void ToggleNoAI()
	{
		// ToggleNoAI returns the new state; while AI is off the button reads "AI".
		bool noAI = BoardLogic.Instance.ToggleNoAI();
		SetButtonLabel(_noAIButton, noAI ? "AI" : "No AI");
	}

	/// <summary>
	/// The literal 5 resolves to the int overload and sets exactly 5 pixels. The literal 0.8f
	/// resolves to the float overload, which converts 0.8 mm to pixels at the screen dpi with a
	/// floor of 5. Because _dragThreshold starts at 0, the first press takes the millimetre branch.
	/// </summary>
	public void ToggleDragThreshold()
	{
		if (_dragThreshold == 1) {
			_dragThreshold = 0;
			ScreenManager.Instance.SetPixelDragThreshold(5);
            SetButtonLabel(_dragThresholdButton, "Drag Thr. mm");
        }
		else {
			_dragThreshold = 1;
			ScreenManager.Instance.SetPixelDragThreshold(0.8f);
            SetButtonLabel(_dragThresholdButton, "Drag Thr. px");
        }
	}

    public void OnButtonDebugMissions()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.DebugMissionScreen);
        // Hides the panel so it does not cover the mission screen just pushed.
        Show(false);
    }

	public void GetAllUnits()
	{
		// MeetGolem(0) runs before the unit grant.
		Inventory.MeetGolem(0);
		Rewards.DebugGetAllUnits();
	}

	public void GetAllItems()
	{
		Rewards.DebugGetAllItems();
	}

	/// <summary>
	/// Adds 1000 to the "campaign" energy pool, stamped with the current server time, and then
	/// redraws the header counters.
	/// </summary>
	public void GetEnergy()
	{
		Energy.DebugAdd("campaign", 1000, ServerTime.Get());
		ScreenManager.Instance.RefreshHeader();
	}

	public void GetRegular()
	{
		Rewards.GiveCurrency("regular", 10000);
        BoardLogic.Instance.SaveTeamDoc();
        ScreenManager.Instance.RefreshHeader();
	}

	public void GetPlayerXP()
	{
		Rewards.GiveXP(100);
        BoardLogic.Instance.SaveTeamDoc();
        ScreenManager.Instance.RefreshHeader();
	}

	/// <summary>
	/// After saving, the unit screen is refreshed only when it is on top of the stack. A hidden
	/// screen gets OnRefresh later, when EnterScreen re-enters it.
	/// </summary>
	public void GetUnitXP()
	{
		Rewards.GiveCurrency("unitxp", 100);
        BoardLogic.Instance.SaveTeamDoc();
		if (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.UnitScreen) {
			ScreenManager.Instance.UnitScreen.OnRefresh();
		}
	}

	public void GetSkillPoints()
	{
		Rewards.GiveCurrency("skillpoint", 100);
        BoardLogic.Instance.SaveTeamDoc();
		if (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.SkillTreeScreen) {
			ScreenManager.Instance.SkillTreeScreen.OnRefresh();
		}
	}

	public void CompleteNormalCampaign()
	{
        // Crates are marked dirty before campaign progress changes, the same order used by
        // ResetTeamDoc, WinNext and MeetGolem.
        Pips.SetCratesDirty();
        Campaign.DebugCompleteNormalCampaign();
        BoardLogic.Instance.SaveTeamDoc();
		if (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen) {
			ScreenManager.Instance.CampaignScreen.OnRefresh();
		}
	}

	public void UnlockTree()
	{
		PlayerTree.DebugUnlockAll();
        BoardLogic.Instance.SaveTeamDoc();
    }

	/// <summary>
	/// Order matters: the running tutorial is skipped first, then the team document is reset, then
	/// every screen is popped with ExitScreen. EventGameStart then runs with the screen stack
	/// empty.
	/// </summary>
	public void ResetTeamDoc()
	{
        Pips.SetCratesDirty();
        Tutorial.Instance.SkipTutorial();
		BoardLogic.Instance.ResetTeamDoc();
		ScreenManager.Instance.DebugPopAll();
		Tutorial.Instance.EventGameStart();
	}

	public void SkipTutorial()
	{
		Tutorial.Instance.SkipTutorial();
	}

	public void SkipAllTutorial()
	{
		SkipTutorial();
		Tutorial.Instance.DebugSkipAll();
		ScreenManager.Instance.GetTopScreen().OnRefresh();
	}

	public void ToggleHUD()
	{
		ScreenManager.Instance.HUDScreen.gameObject.SetActive(!ScreenManager.Instance.HUDScreen.gameObject.activeSelf);
	}

	/// <summary>
	/// Shifts server time by the given number of seconds and then saves the team document.
	/// </summary>
	public void TimeTravel(int seconds)
	{
		ServerTime.DebugTimeTravel(seconds);
        BoardLogic.Instance.SaveTeamDoc();
    }

	public void PlayReplay()
	{
		// Starts the replay on the board, then pushes the HUD screen.
		BoardLogic.Instance.PlayReplay();
		ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen);
	}

	/// <summary>
	/// Sends replay.json, at the full path built by Utils, to the native share sheet; the path is
	/// logged first.
	/// </summary>
	public void ShareReplay()
	{
		NativeShare share = new NativeShare();
		string fullPath = Utils.GetJSONDocFullPath("replay.json");
		Debug.Log("SHARING " + fullPath);
		share.AddFile(fullPath);
		share.Share();
	}

	public void ShareTeamDoc()
	{
		NativeShare share = new NativeShare();
		string fullPath = Utils.GetJSONDocFullPath("team.json");
		Debug.Log("SHARING " + fullPath);
		share.AddFile(fullPath);
		share.Share();
	}

	public void DebugWin()
	{
		BoardLogic.Instance.DebugWin();
	}

	public void OnSpawnCoins()
	{
		ScreenManager.Instance.MissionVictoryScreen.SpawnCoins(10);
	}

	public void OnSpawnSkillPoints()
	{
		ScreenManager.Instance.LevelUp.SpawnSkillPoint();
	}

	/// <summary>
	/// Advances the hard campaign when it is unlocked and the normal one otherwise. The next
	/// mission index is turned into a mission name and passed to AdvanceMission; the team document
	/// is then saved and the top screen refreshed.
	/// </summary>
	public void WinNext()
	{
        Pips.SetCratesDirty();
        string mode = Campaign.IsHardUnlocked() ? "hard" : "normal";
		int idx = Campaign.GetNextMission(mode);
		string name = Campaign.GetMissionName(mode, idx);
		Campaign.AdvanceMission(mode, name);
		BoardLogic.Instance.SaveTeamDoc();
		ScreenManager.Instance.GetTopScreen().OnRefresh();
	}

	public void MeetGolem()
	{
        Pips.SetCratesDirty();
        Commands.MeetGolem();
	}

	public void KeyEnterName()
	{
		ScreenManager.Instance.EnterName.Show(null);
	}

	public void TestNotifications()
	{
		Notifications.Test();
	}

	/// <summary>
	/// OnRefresh is called right after the switch so the campaign screen redraws with the debug
	/// names.
	/// </summary>
	public void ShowDebugNames()
	{
		ScreenManager.Instance.CampaignScreen.ShowDebugNames();
		ScreenManager.Instance.CampaignScreen.OnRefresh();
	}
}
