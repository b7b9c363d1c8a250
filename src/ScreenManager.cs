/*
 * Owns the UI screen stack, global key and touch input, and the app pause hooks. Push hides the
 * current top and pushes and initializes the new screen; EnterScreen then updates the header,
 * refreshes and shows the screen and lets the tutorial start. Pop and PopUntil run ExitScreen on
 * the leaving screen and re-enter the one below. Awake sets the static instance, and the first
 * Update does one-time setup and opens the home screen unless a tutorial event takes over.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScreenManager : MonoBehaviour
{
	public HomeScreen HomeScreen;
	public CampaignScreen CampaignScreen;
	public DebugMissionScreen DebugMissionScreen;
	public HUDScreen HUDScreen;
	public MissionVictoryScreen MissionVictoryScreen;
	public MissionDefeatScreen MissionDefeatScreen;
	public SkillTreeScreen SkillTreeScreen;
	public UnitScreen UnitScreen;
	public UnitListScreen UnitListScreen;
	public PlayerScreen PlayerScreen;
	public EquipmentScreen EquipmentScreen;
	public CratesScreen CratesScreen;
	public RewardScreen RewardScreen;
	public PassiveIncomeScreen PassiveIncomeScreen;
	public PopupScreen PopupScreen;
	public DialogueScreen DialogueScreen;
	public TutorialOverlays TutorialOverlays;
	public PlayerAvatar PlayerAvatar;
	public LevelUp	LevelUp;
	public StoneBreakScreen StoneBreakScreen;
	public UnitUnlock UnitUnlock;
	public ItemUnlock ItemUnlock;
	public EnterName EnterName;
	public Header Header;
	public int PixelDragThreshold = 5;
	/// <summary>
	/// Screen history with the visible screen on top; Push empties it when the new screen cannot go
	/// back.
	/// </summary>
	Stack<UIScreen> _stack = new Stack<UIScreen>(64);
	/// <summary>
	/// Set while four or more touches are down in dev builds; cleared once all fingers lift.
	/// </summary>
	bool _fourFingerTouch = false;
	Music _currentMusic = Music.NoMusic;
	public AudioEvents AudioEventsObject = new AudioEvents();

	enum Music { NoMusic, Gameplay, Frontend }
	static ScreenManager _instance;
	public static ScreenManager Instance { get { return _instance; } }
	public static AudioEvents Audio { get { return _instance.AudioEventsObject; } }

	void Awake()
	{
		_instance = this;
		BuildConfig.Load();
		Notifications.Clear();
		Analytics.ColdBoot();
		Utils.InitRandLogic(Utils.GetRandomSeed());
	}

	bool _initialized;

	void Start()
	{
		_eventSystem = EventSystem.current;
		// PixelDragThreshold is a size at 160 dpi, scaled to this screen with a floor of 5: at 480
		// dpi, 5 becomes 15 pixels.
		_eventSystem.pixelDragThreshold = (int)Mathf.Max(5, PixelDragThreshold * Screen.dpi / 160.0f);
	}

	public void SetPixelDragThreshold(int pixels)
	{
		EventSystem.current.pixelDragThreshold = pixels;
	}

	/// <summary>
	/// Converts millimetres to pixels: dpi / 2.54 gives pixels per cm and / 10 gives pixels per mm.
	/// At 254 dpi that is 10 pixels per mm, so 0.8 mm gives 8 pixels. Results below 5 are raised to
	/// 5, and the cast truncates.
	/// </summary>
	public void SetPixelDragThreshold(float mm)
	{
		EventSystem.current.pixelDragThreshold = (int)Mathf.Max(5, Screen.dpi / 2.54f / 10 * mm);
	}

	void Update()
	{
		// Init is deferred to the first Update so that it runs after the scene's Start methods.
		if (_initialized == false) {
			Init();
		}
		if (Input.GetKeyUp(KeyCode.Escape)) {
			// Escape closes an open dialogue first; otherwise back navigation is blocked while any
			// tutorial is active.
			if (DialogueScreen != null && DialogueScreen.IsVisible()) {
				DialogueScreen.Close();
			}
			else if (Tutorial.Instance.GetActiveTutorial() == null) {
				UIScreen screen = GetTopScreen();
				if (screen != null) {
					screen.OnBack();
				}
			}
		}
		if (BuildConfig.IsDev) {
			if (Input.GetKeyUp(KeyCode.F1)) {
				DebugMenu.Instance.ShowHide();
			}
			// While the flag is set the EventSystem is disabled, so the four-finger gesture does
			// not click any UI. The menu opens only once every touch has been lifted.
			if (_fourFingerTouch) {
				if (Input.touches.Length == 0) {
					DebugMenu.Instance.Show(true);
					_fourFingerTouch = false;
				}
			}
			else if (Input.touches.Length >= 4) {
				_fourFingerTouch = true;
			}
			_eventSystem.gameObject.SetActive(!_fourFingerTouch);
		}
		Tutorial.Instance.Update();
	}

	EventSystem _eventSystem;

	void OnApplicationPause(bool pause)
	{
		if (pause) {
			Analytics.EndSession();
			Notifications.Send();
		}
		else {
			Analytics.StartSession();
			Notifications.Clear();
            Pips.SetCratesDirty();
            if (Header != null) {
                Header.RefreshEnergy();
            }
		}
	}

	/// <summary>
	/// Caps the frame rate at 30. HomeScreen is pushed only when the stack is still empty and the
	/// game-start tutorial event did not begin.
	/// </summary>
	void Init()
	{
		_initialized = true;
        Application.targetFrameRate = 30;
		if (DialogueScreen != null) {
			DialogueScreen.OnInit();
		}
		if (PopupScreen != null) {
			PopupScreen.OnInit();
		}
        Pips.SetCratesDirty();
        if (GetTopScreen() == null) {
			PlayMusic(false);
			bool eventStarted = Tutorial.Instance.EventGameStart();
			if (eventStarted == false) {
				Push(HomeScreen);
			}
		}
	}

	/// <summary>
	/// OnPush receives data before EnterScreen calls OnRefresh, so a screen can set itself up from
	/// the data first.
	/// </summary>
	public void Push(UIScreen screen, object data = null)
	{
		Hide(GetTopScreen());
		if (screen.CanGoBack() == false) {
			_stack.Clear();
		}
		_stack.Push(screen);
		screen.Init();
		screen.OnPush(data);
		EnterScreen(screen);
	}

	/// <summary>
	/// The last screen is never popped; PromptToQuit is called instead. The parent is re-entered
	/// only if it is still on top after ExitScreen, since OnPop may push or pop other screens.
	/// </summary>
	public void Pop(UIScreen screen)
	{
		if (_stack.Count > 1) {
			UIScreen s = _stack.Pop();
			Utils.Assert(screen == null || screen == s);
			var parent = _stack.Peek();
			ExitScreen(s);
			if (parent == _stack.Peek()) {
				EnterScreen(parent);
			}
		}
		else {
			PromptToQuit();
		}
	}

	public void PlayMusic(bool gameplay)
	{
		Music musicToPlay = gameplay ? Music.Gameplay : Music.Frontend;
		if (musicToPlay != _currentMusic) {
			_currentMusic = musicToPlay;
			if (gameplay) {
				Audio.music.frontendMusic.Stop();
				Audio.music.gameplayMusic.Play();
			}
			else {
				Audio.music.gameplayMusic.Stop();
				Audio.music.frontendMusic.Play();
			}
		}
	}

	/// <summary>
	/// Runs the golem-ready command and its dialogue only while the team document's golem_ready
	/// flag is not true; a missing flag counts as false.
	/// </summary>
	public void GolemReady()
	{
		bool golem_ready = Utils.JSONGet(BoardLogic.TeamDoc, "golem_ready", false);
		if (!golem_ready) {
			Commands.GolemReady();
			PlayDialogue("unlock_golem2", null);
		}
	}

	public void DebugPopAll()
	{
		while (_stack.Count > 0) {
			var popped = _stack.Pop();
			ExitScreen(popped);
		}
	}

	/// <summary>
	/// Returns at once if screen is already on top. Otherwise the top screen is exited, and deeper
	/// entries are dropped without OnPop until screen is found and re-entered. If screen is not in
	/// the stack, the stack ends empty and screen is pushed.
	/// </summary>
	public void PopUntil(UIScreen screen)
	{
		if (screen == null) {
			return;
		}
		if (_stack.Count > 0) {
			if (screen == _stack.Peek()) {
				return;
			}
            var popped = _stack.Pop();
            ExitScreen(popped);
		}
		while (_stack.Count > 0) {
			if (_stack.Peek() == screen) {
				EnterScreen(screen);
				return;
			}
			else {
				_stack.Pop();
			}
		}
		Push(screen);
	}

	public void RefreshHeader()
	{
		if (Header != null) {
			Header.Refresh();
		}
	}

	/// <summary>
	/// Without a popup screen nothing is shown and callback is not called.
	/// </summary>
	public void MsgBoxOk(string title, string msg, PopupScreen.OnClose callback = null)
	{
		if (PopupScreen != null) {
			PopupScreen.Show(new PopupScreen.Message(title, msg, callback));
		}
	}

	/// <summary>
	/// Without a popup screen the answer is taken as yes, and yesCallback runs at once.
	/// </summary>
	public void MsgBoxYesNo(string title, string msg, PopupScreen.OnYes yesCallback, PopupScreen.OnClose noCallback = null)
	{
		if (PopupScreen != null) {
			PopupScreen.Show(new PopupScreen.Message(title, msg, noCallback, yesCallback));
		}
		else {
			yesCallback();
		}
	}

	public void PlayDialogue(string dialogue, DialogueScreen.OnCompleted onCompleted = null)
	{
		DialogueScreen.gameObject.SetActive(true);
		DialogueScreen.StartDialogue(dialogue, onCompleted);
	}

	public UIScreen GetTopScreen()
	{
		return (_stack.Count > 0) ? _stack.Peek() : null;
	}

	void RefreshCommonWidgets(UIScreen screen)
	{
		if (Header != null) {
			if (screen.WantHeader()) {
				Header.gameObject.SetActive(true);
				Header.Refresh();
			}
			else {
				Header.gameObject.SetActive(false);
			}
		}
	}

	void NotifyScreenEnter(UIScreen screen)
	{
		Tutorial.Instance.CheckStartNewTutorial();
	}

	public void PromptToQuit()
	{
    }

	/// <summary>
	/// The header is set for the screen first, then OnRefresh runs before the screen is activated,
	/// and the tutorial check comes last.
	/// </summary>
	void EnterScreen(UIScreen screen)
	{
		RefreshCommonWidgets(screen);
		screen.OnRefresh();
		Show(screen);
		NotifyScreenEnter(screen);
	}

	void ExitScreen(UIScreen screen)
	{
		Hide(screen);
		screen.OnPop();
	}

	static void Show(UIScreen screen)
	{
		if (screen != null) {
			screen.gameObject.SetActive(true);
		}
	}

	static void Hide(UIScreen screen)
	{
		if (screen != null) {
			screen.gameObject.SetActive(false);
		}
	}
}
