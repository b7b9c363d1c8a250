/*
 * Runs the in-mission heads-up display for a turn-based board battle. OnInit looks up the child
 * widgets once. OnPush resets transient state, reads the mode and mission from a JObject, then
 * unloads and reloads the board; setup finishes in OnLoadCompleted when the load calls back.
 * BoardLogic.Instance holds turns, spawning, skills and the selected unit, and the Update/Refresh
 * helpers read it to toggle buttons, labels and board input. Outside callers drive the Event*
 * methods to keep the HUD in step, and OnPop picks the victory screen, the defeat screen or a
 * return home, while floating drift texts and influence labels are kept in lists so they can be
 * hidden or destroyed together.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TMPro;

public class HUDScreen : UIScreen {
    public GameBoard _board;
    public GameObject UnitHUDPrefab;
    public GameObject HUDTextPrefab;
    public GameObject DamageDriftTextPrefab;
    public GameObject HealthDriftTextPrefab;
    public GameObject InfoDriftTextPrefab;
    public GameObject WalkPrefab;

    /// <summary>
    /// Turn banner colours: the side whose turn it is gets its colour with white text, and the
    /// other side gets the grey pair (see UpdateGameStateText).
    /// </summary>
    public Color ColorYourTurn = new Color(0, 0, 1, 0.8f);
    public Color ColorEnemyTurn = new Color(1, 0, 0, 0.8f);
    public Color ColorGreyBG = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public Color ColorGreyText = new Color(0.8f, 0.8f, 0.8f, 0.8f);

    private HUD                         _touchableBoard;
    private TextMeshProUGUI _player1SpawnPoints;
    private TextMeshProUGUI _player2SpawnPoints;
    private GameObject                  _enemySpawnPoints;
    private GameObject                  _mySpawnPoints;
    private TextMeshProUGUI _turnCounter;
    private TextMeshProUGUI _timer;
    private TextMeshProUGUI _endTurnButtonText;
    private Button                      _endTurnButton;
    private Button                      _skillButton;
    private UnitsSpawner                _spawner;
    private Button                      _spawnButton;
    private Image                       _spawnButtonGlow;
    private Image                       _skillButtonIcon;
    private TextMeshProUGUI _dangerZoneText;
    private TextMeshProUGUI _skillButtonReadyText;
    private TextMeshProUGUI _skillButtonWaitText;
    private TextMeshProUGUI _skillButtonName;
    private Image                       _enemyTurnBG;
    private TextMeshProUGUI _enemyTurnText;
    private Image                       _myTurnBG;
    private TextMeshProUGUI _myTurnText;
    private GameObject                  _pauseScreen;
    private TextMeshProUGUI _restartCost;
    private SwitchYesNo                 _sfxSwitch;
    private SwitchYesNo                 _musicSwitch;
    private TextMeshProUGUI _tutorial;
    private Button                      _youTubeButton;
    private GameObject                  _loading;
    private UnitDetail                  _unitDetail;
    private UnitVS                      _unitVS;
    private UnitToSpawn                 _unitToSpawn;
    /// <summary>
    /// Seconds left before board input comes back after the intro; Update counts it down and zero
    /// means not waiting.
    /// </summary>
    private float                       _waitingForAIToSpawn = 0f;
    private GameObject                  _walk;
    /// <summary>
    /// Copy of BoardLogic.IsSpawningTurn, re-read after load and after each end turn; it only picks
    /// the end-turn button label.
    /// </summary>
    private bool                        _spawning       = false;
    /// <summary>
    /// Set by SetEditorMode and never cleared here; passed to board Unload, and it makes Back pop
    /// the screen instead of toggling pause.
    /// </summary>
    private bool                        _editorMode     = false;
    private string                      _currentMode    = null;
    private string                      _currentMission = null;
    private bool                        _victory        = false;
    /// <summary>
    /// Set by OnButtonRestart just before popping, so OnPop skips the result screens and
    /// EndMission; OnPush and OnPop reset it.
    /// </summary>
    private bool                        _restarting     = false;
    private FMODEventWrapper            _ambientSound;
    private GraphicRaycaster            _graphicRaycaster;
    /// <summary>
    /// Cleared by quitting from the pause menu, so a lost mission goes home without the defeat
    /// screen; OnPush restores it.
    /// </summary>
    private bool                        _showDefeat     = true;

    /// <summary>
    /// Vertical stacking offset per unit for drift texts spawned in the same frame; Update clears
    /// it every frame.
    /// </summary>
    private Dictionary<Unit, float>     _driftOffset    = new Dictionary<Unit, float>();
    /// <summary>
    /// Live drift texts, removed one by one through DriftTextDone; entries may already be
    /// destroyed, so the loops check for null.
    /// </summary>
    private List<GameObject>            _driftText      = new List<GameObject>();
    private List<GameObject>            _influenceText  = new List<GameObject>();

    /// <summary>
    /// Children are found by path under this screen, and some searches start from a widget found
    /// earlier (spawn button inside UnitsSpawner, icon inside SkillButton), so the order matters.
    /// The YouTube button is only looked up in dev builds, so _youTubeButton stays null otherwise,
    /// and every use sits behind the same BuildConfig.IsDev check.
    /// </summary>
    public override void OnInit() {
        _graphicRaycaster       = GetComponent<GraphicRaycaster>();
        _turnCounter            = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "TurnCounter/Turns");
        _timer                  = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Time");
        _spawner                = UnityInterface.FindChild<UnitsSpawner>(gameObject, "UnitsSpawner");
        _spawnButton            = UnityInterface.FindChild<Button>(_spawner.gameObject, "SpawnButton");
        _spawnButtonGlow        = UnityInterface.FindChild<Image>(_spawnButton.gameObject, "glow");
        _mySpawnPoints          = (GameObject)UnityInterface.FindChild(_spawner.gameObject, "MySpawnPoints");
        _player1SpawnPoints     = UnityInterface.FindChild<TextMeshProUGUI>(_mySpawnPoints, "Player1SpawnPoints");
        _enemySpawnPoints       = (GameObject)UnityInterface.FindChild(gameObject, "EnemySpawnPoints");
        _player2SpawnPoints     = UnityInterface.FindChild<TextMeshProUGUI>(_enemySpawnPoints, "Player2SpawnPoints");
        _endTurnButton          = UnityInterface.FindChild<Button>(gameObject, "EndTurnButton");
        _endTurnButtonText      = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "EndTurnButton/Text");
        _loading                = (GameObject)UnityInterface.FindChild(gameObject, "Loading");
        _skillButton            = UnityInterface.FindChild<Button>(gameObject, "SkillButton");
        _skillButtonIcon        = UnityInterface.FindChild<Image>(_skillButton.gameObject, "Icon");
        _skillButtonReadyText   = UnityInterface.FindChild<TextMeshProUGUI>(_skillButton.gameObject, "ReadyText");
        _skillButtonWaitText    = UnityInterface.FindChild<TextMeshProUGUI>(_skillButton.gameObject, "WaitText");
        _skillButtonName        = UnityInterface.FindChild<TextMeshProUGUI>(_skillButton.gameObject, "Name");
        _unitDetail             = UnityInterface.FindChild<UnitDetail>(gameObject, "UnitDetail");
        _unitToSpawn            = UnityInterface.FindChild<UnitToSpawn>(gameObject, "UnitToSpawn");
        _unitVS                 = UnityInterface.FindChild<UnitVS>(gameObject, "UnitVS");
        _dangerZoneText         = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "DangerZone/show");
        _restartCost            = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "PauseScreen/RestartButton/cost");
        _tutorial               = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "tutorial");
        _touchableBoard         = UnityInterface.FindChild<HUD>(gameObject, "World");
        _myTurnBG               = UnityInterface.FindChild<Image>(gameObject, "YourTurn");
        _myTurnText             = UnityInterface.FindChild<TextMeshProUGUI>(_myTurnBG.gameObject, "Text");
        _enemyTurnBG            = UnityInterface.FindChild<Image>(gameObject, "EnemyTurn");
        _enemyTurnText          = UnityInterface.FindChild<TextMeshProUGUI>(_enemyTurnBG.gameObject, "Text");
        _pauseScreen            = (GameObject)UnityInterface.FindChild(gameObject, "PauseScreen");

        if (BuildConfig.IsDev) {
            _youTubeButton      = UnityInterface.FindChild<Button>(_pauseScreen, "YouTubeButton");
            _youTubeButton.onClick.AddListener(WatchYouTube);
        }
        
        _sfxSwitch              = UnityInterface.FindChild<SwitchYesNo>(_pauseScreen, "SFXSwitch2");
        _musicSwitch            = UnityInterface.FindChild<SwitchYesNo>(_pauseScreen, "MusicSwitch2");
        // The pause-menu sound switches start from the stored option values and use the home
        // screen's option objects.
        _sfxSwitch.Set(Options.GetSFX(), ScreenManager.Instance.HomeScreen.Options.SFXYesNo);
        _musicSwitch.Set(Options.GetMusic(), ScreenManager.Instance.HomeScreen.Options.MusicYesNo);

        // One walk marker is created here and reused by DisplayWalk and ClearWalk; it starts
        // hidden.
        _walk                   = Instantiate(WalkPrefab, Vector3.zero, Quaternion.identity, transform);
        _walk.SetActive(false);
    }

    /// <summary>
    /// Clears what a previous run may have left (drift texts, panels, pause, popup, AI wait, defeat
    /// flag), so a restart begins clean. The loading overlay stays up until OnLoadCompleted.
    /// </summary>
    public override void OnPush(object userdata) {
        ClearDriftText();
        _loading.SetActive(true);
        _unitDetail.Hide();
        _unitVS.Hide();
        _restarting = false;
        _pauseScreen.SetActive(false);
        if (ScreenManager.Instance.PopupScreen != null) ScreenManager.Instance.PopupScreen.Close();
        _waitingForAIToSpawn = 0;
        _showDefeat = true;
        
        _spawner.Init();
        _unitToSpawn.Hide();

        // Any userdata that is not a JObject, including null, falls back to mode "debug" with
        // mission "FTUE-1".
        JObject args = userdata as JObject;
        if (args == null) {
            _currentMode = "debug";
            _currentMission = "FTUE-1";
        } else {
            _currentMode = (string)args["mode"];
            _currentMission = (string)args["mission"];
        }

        // Only the campaign modes "normal" and "hard" show the restart energy cost and report the
        // mission start.
        if (_currentMode == "normal" || _currentMode == "hard") {
            _restartCost.SetText(Campaign.GetEnergyCost(_currentMode, _currentMission) + "");
        }

        // Load calls OnLoadCompleted when the board is ready; _spawning is read again there.
        _board.Unload(_editorMode);
        _board.Load(_currentMission, OnLoadCompleted);
        _spawning = BoardLogic.Instance.IsSpawningTurn();
        _victory = false;

        if (_currentMode == "normal" || _currentMode == "hard") {
            Commands.StartMission(_currentMode, _currentMission);
        }
    }

    public override bool WantHeader() {
        return false;
    }

    /// <summary>
    /// Dev builds show the mission timer (server time minus mission start, in seconds) and the
    /// active tutorial stage name; other builds blank both.
    /// </summary>
    void Update() {
        if (BuildConfig.IsDev) {
            int seconds = (int)(ServerTime.Get() - BoardLogic.Instance.GetMissionStartTime());
            _timer.SetText(_currentMission + ": " + Utils.FormatTime(seconds));

            Tutorial.ITutorial tut = Tutorial.Instance.GetActiveTutorial();
            if (tut != null) {
                _tutorial.SetText(tut.GetCurrentStage().GetName());
            } else {
                _tutorial.SetText("");
            }
        } else {
            _timer.SetText("");
            _tutorial.SetText("");
        }

        // Because this clears every frame, only texts spawned in the same frame stack. On a
        // 1080-pixel-high screen the step is 40 * 1080 / 1920 = 22.5, so three texts on one unit
        // get offsets 0, 22.5 and 45.
        _driftOffset.Clear();

        // When the countdown crosses zero it is clamped, input returns, and the dialogue keyed
        // mission + "_ai_spawn" plays.
        if (_waitingForAIToSpawn > 0) {
            _waitingForAIToSpawn -= Time.deltaTime;
            if (_waitingForAIToSpawn <= 0) {
                _waitingForAIToSpawn = 0;
                EnableInput(true);
                ScreenManager.Instance.PlayDialogue(_currentMission + "_ai_spawn");
            }
        }
    }

    private void OnLoadCompleted() {
        // Forest ambience only for the scene "proto_level_01", which GetEnvironmentScene also
        // returns when the mission is missing from tuning; every other scene gets swamp ambience.
        if (GetEnvironmentScene() == "proto_level_01") {
            _ambientSound = ScreenManager.Audio.ambience.fmodForestAmbience;
        } else {
            _ambientSound = ScreenManager.Audio.ambience.fmodSwampAmbience;
        }
            
        _ambientSound.Play();
        ScreenManager.Instance.PlayMusic(true);
        
        // The player avatar stays hidden during the mission; OnPop shows it again.
        if (ScreenManager.Instance.PlayerAvatar != null) ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(false);
        _spawning = BoardLogic.Instance.IsSpawningTurn();
        UpdateGameStateText();
        UpdateSpawnPoints();
        UpdateSpawnUnitSelected();
        UpdateMissionGoals();
        RefreshDangerZoneButton();
        // The spawn button and its point counter only appear when a spawn is possible;
        // DisplayButtons(true) repeats the same check.
        bool possibleSpawn = BoardLogic.Instance.IsPossibleSpawn();
        _spawnButton.gameObject.SetActive(possibleSpawn);
        _mySpawnPoints.gameObject.SetActive(possibleSpawn);
        DisplayButtons(true);
        EnableInput(true);
        EventRefreshSelectedUnit(null);
        RefreshTurnCount();
        // The YouTube button only shows outside debug mode and only when a link exists for this
        // mode and mission.
        if (BuildConfig.IsDev) {
            _youTubeButton.gameObject.SetActive(_currentMode != "debug" && MissionDefeatScreen.GetYouTubeLink(_currentMode, _currentMission) != null);
        }
        _loading.SetActive(false);

        _enemySpawnPoints.SetActive(BoardLogic.Instance.CanAISpawn());

        // In normal mode a dialogue named mission + "_before" plays first if the dialogue tuning
        // lists it, and drift texts stay hidden until it ends. Every other case goes straight to
        // OnBeforeDialogueCompleted.
        if (_currentMode == "normal") {
            string before = _currentMission + "_before";
            if (BoardLogic.DialogueTuning["Dialogue"][before] != null) {
                FreezeDriftText(true);
                ScreenManager.Instance.PlayDialogue(before, OnBeforeDialogueCompleted);
            } else {
                OnBeforeDialogueCompleted();
            }
        } else {
            OnBeforeDialogueCompleted();
        }
    }

    /// <summary>
    /// Runs after the intro dialogue or right away. It starts the AI spawn wait, blocks board input
    /// while that wait is positive (Update gives it back), shows drift texts again and checks for a
    /// tutorial.
    /// </summary>
    private void OnBeforeDialogueCompleted() {
        _waitingForAIToSpawn = BoardLogic.Instance.GetWaitForAIToSpawn();
        if (_waitingForAIToSpawn > 0) EnableInput(false);
        FreezeDriftText(false);
        Tutorial.Instance.CheckStartNewTutorial();
    }

    /// <summary>
    /// Time scale is restored in case the screen is popped while paused. Campaign win with a gold
    /// reward: the victory screen is pushed and the board stays loaded. Any other campaign end:
    /// EndMission is sent, and a loss with _showDefeat pushes the defeat screen with the same data.
    /// Every other path, including debug mode, quit and restart, stops music and ambience and
    /// unloads the board.
    /// </summary>
    public override void OnPop() {
        BoardLogic.Instance.ClearReplay();
        if (ScreenManager.Instance.PlayerAvatar != null) ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(true);
        Time.timeScale = 1;
        Debug.Log("Time: " + Utils.FormatTime((int)(ServerTime.Get() - BoardLogic.Instance.GetMissionStartTime())));
        ClearInfluence();
        bool goBackToHome = true;
        if (!_restarting) {
            if (_currentMode == "normal" || _currentMode == "hard") {
                MissionVictoryScreen.sData.Set(_currentMode, _currentMission, _victory);
                if (_victory && Campaign.GetGoldRewarded(_currentMode, _currentMission) > 0) {
                    goBackToHome = false;
                    ScreenManager.Instance.Push(ScreenManager.Instance.MissionVictoryScreen, MissionVictoryScreen.sData);
                } else {
                    Commands.EndMission(_currentMode, _currentMission, _victory, BoardLogic.Instance.GetUnitsSpawned());
                    if (!_victory && _showDefeat) {
                        goBackToHome = false;
                        ScreenManager.Instance.Push(ScreenManager.Instance.MissionDefeatScreen, MissionVictoryScreen.sData);
                    }
                }
            }
        }
        if (goBackToHome) {
            ScreenManager.Instance.PlayMusic(false);
            StopAmbientSound();
            _board.Unload(_editorMode);
        }
        _restarting = false;
    }



    /// <summary>
    /// Re-reads the skill button for the selected unit and hides the spawner, passing true.
    /// </summary>
    public override void OnRefresh() {
        UpdateSkillButton(BoardLogic.Instance.GetSelectedUnit());
        _spawner.Hide(true);
    }

    public override bool CanGoBack() {
        return true;
    }

    /// <summary>
    /// In editor mode Back pops the screen at once; otherwise it toggles the pause menu.
    /// </summary>
    public override void OnBack() {
        if (_editorMode) {
            ScreenManager.Instance.Pop(this);
            return;
        }

        if (_pauseScreen.activeSelf) {
            OnButtonClosePauseMenu();
        } else {
            OnButtonPauseMenu();
        }
    }

    public string GetMission() {
        return _currentMission;
    }

    public string GetCampaign() {
        return _currentMode;
    }

    /// <summary>
    /// The choice is stored in BoardLogic first, so UpdateSpawnUnitSelected sees it; a null id
    /// hides the preview.
    /// </summary>
    public void OnUnitToSpawnSelected(string unitId) {
        BoardLogic.Instance.SelectUnitToSpawn(unitId);
        UpdateSpawnUnitSelected();

        if (unitId == null) {
            _unitToSpawn.Hide();
        } else {
            _unitToSpawn.SetUnit(unitId);
        }
    }

    private void UpdateMissionGoals() {
        // Looked up on every call rather than cached in OnInit.
        TextMeshProUGUI goals = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "MissionGoals");
        goals.SetText(BoardLogic.Instance.GetVictoryConditionsText());
    }

    /// <summary>
    /// The preview hides when nothing is chosen or spawning isn't allowed. The glow only shows when
    /// a spawn is allowed but no unit is chosen, pointing the player to the spawn button.
    /// </summary>
    private void UpdateSpawnUnitSelected() {
        bool canSpawn = BoardLogic.Instance.CanSpawn();
        if (BoardLogic.Instance.GetUnitToSpawn() == null || canSpawn == false) 
        {
            _unitToSpawn.Hide();
        }

        if (canSpawn && BoardLogic.Instance.GetUnitToSpawn() == null) {
            _spawnButtonGlow.gameObject.SetActive(true);
        } else {
            _spawnButtonGlow.gameObject.SetActive(false);
        }
    }

    private void UpdateGameStateText() {
        if (_spawning) {
            _endTurnButtonText.SetText("BEGIN ENCOUNTER");
        } else {
            _endTurnButtonText.SetText("END TURN");
        }

        // Player 1 is the local side: current player 1 lights the "your turn" banner, and any
        // other value lights the enemy banner.
        if (BoardLogic.Instance.GetCurrentPlayer() == 1) {
            _myTurnBG.color = ColorYourTurn;
            _myTurnText.color = Color.white;
            _enemyTurnBG.color = ColorGreyBG;
            _enemyTurnText.color = ColorGreyText;
        } else {
            _myTurnBG.color = ColorGreyBG;
            _myTurnText.color = ColorGreyText;
            _enemyTurnBG.color = ColorEnemyTurn;
            _enemyTurnText.color = Color.white;
        }
    }

    private void UpdateSpawnPoints() {
        // Player 1 is read through TeamColor.PLAYER1 and player 2 through the literal 2.
        _player1SpawnPoints.SetText("" + BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1));
        _player2SpawnPoints.SetText("" + BoardLogic.Instance.GetSpawnPoints(2));
    }

    /// <summary>
    /// The button hides when there is no unit, when the unit doesn't belong to the current player,
    /// or when it has no skill config. Cooldown 0 makes it ready and clickable with a full-colour
    /// icon. Otherwise it is greyed out with a wait text, singular for 1; cooldown 3 gives
    /// "WAIT\n3\nTURNS". The icon is loaded from the Resources path in skill ui.icon on every call.
    /// </summary>
    private void UpdateSkillButton(Unit unit) {
        if (unit == null || unit.GetPlayer() != BoardLogic.Instance.GetCurrentPlayer()) {
            UnityInterface.SetActive(_skillButton.gameObject, false);
            return;
        }

        JObject skill = unit?.GetSkillConfig();
        if (skill == null) {
            UnityInterface.SetActive(_skillButton.gameObject, false);
            return;
        }

        UnityInterface.SetActive(_skillButton.gameObject, true);

        BoardLogic.Instance.IsSkillMode();
        int cooldown = unit.GetSkillCooldown();

        if (cooldown == 0) {
            _skillButtonReadyText.gameObject.SetActive(true);
            _skillButtonWaitText.gameObject.SetActive(false);
            _skillButton.interactable = true;
            _skillButtonIcon.color = new Color(1f, 1f, 1f);
        }
        else {
            _skillButtonReadyText.gameObject.SetActive(false);
            _skillButtonWaitText.gameObject.SetActive(true);
            _skillButton.interactable = false;
            _skillButtonIcon.color = new Color(0.5f, 0.5f, 0.5f);
            if(cooldown == 1)
                _skillButtonWaitText.SetText("WAIT\n1\nTURN");
            else
                _skillButtonWaitText.SetText("WAIT\n" + cooldown + "\nTURNS");
        }

        Sprite icon = Resources.Load<Sprite>((string)skill["ui"]["icon"]);
        _skillButtonIcon.sprite = icon;

        string name = (string)skill["ui"]["name"];
        _skillButtonName.SetText(name);
    }

    /// <summary>
    /// MoveStarted and MoveEnded bracket a move. Afterwards input and buttons only come back if it
    /// isn't the AI's turn.
    /// </summary>
    public void MoveStarted() {
        EnableInput(false);
        DisplayButtons(false);
    }

    public void MoveEnded() {
        EnableInput(!BoardLogic.Instance.IsAITurn());
        DisplayButtons(!BoardLogic.Instance.IsAITurn());
    }

    /// <summary>
    /// Input is switched on and off by activating the touchable board object.
    /// </summary>
    public void EnableInput(bool enable) {
        _touchableBoard.gameObject.SetActive(enable);
    }

    public void SetEditorMode() {
        _editorMode = true;
    }

    /// <summary>
    /// Returns the unit's current offset and moves it up one step for the next text. The step is 40
    /// pixels at a 1920-pixel screen height, scaled to the real height.
    /// </summary>
    private float GetDriftOffset(Unit unit) {
        float off = 0;
        _driftOffset.TryGetValue(unit, out off);
        float scale = Screen.height / 1920f;
        float delta = 40 * scale;
        _driftOffset[unit] = off + delta;
        return off;
    }

    /// <summary>
    /// The tile is projected to screen space with the board camera and raised by the stacking
    /// offset. The three spawn methods differ only in prefab and, for info text, upper-casing.
    /// </summary>
    public void SpawnDriftText(Unit unit, string value, bool fromAttack) {
        Vector3 tile = GameBoard.Instance.Tile2World(unit.GetX(), unit.GetY());
        Vector3 pos = GameBoard.Instance.Camera.WorldToScreenPoint(tile);
        pos.y += GetDriftOffset(unit);

        GameObject driftText = Instantiate(DamageDriftTextPrefab, pos, Quaternion.identity, transform);
        driftText.GetComponent<DamageDriftText>().SetValues(value);
        _driftText.Add(driftText);
    }

    public void SpawnHealthDriftText(Unit unit, string value) {
        Vector3 tile = GameBoard.Instance.Tile2World(unit.GetX(), unit.GetY());
        Vector3 pos = GameBoard.Instance.Camera.WorldToScreenPoint(tile);
        pos.y += GetDriftOffset(unit);

        GameObject driftText = Instantiate(HealthDriftTextPrefab, pos, Quaternion.identity, transform);
        driftText.GetComponent<DamageDriftText>().SetValues(value);
        _driftText.Add(driftText);
    }

    public void SpawnInfoDriftText(Unit unit, string text) {
        Vector3 tile = GameBoard.Instance.Tile2World(unit.GetX(), unit.GetY());
        Vector3 pos = GameBoard.Instance.Camera.WorldToScreenPoint(tile);
        pos.y += GetDriftOffset(unit);

        GameObject driftText = Instantiate(InfoDriftTextPrefab, pos, Quaternion.identity, transform);
        driftText.GetComponent<DamageDriftText>().SetValues(text.ToUpper());
        _driftText.Add(driftText);
    }

    /// <summary>
    /// Only stops tracking the object; it does not destroy it.
    /// </summary>
    public void DriftTextDone(GameObject obj) {
        _driftText.Remove(obj);
    }

    /// <summary>
    /// Freezing deactivates the texts and unfreezing reactivates them; destroyed entries are
    /// skipped.
    /// </summary>
    public void FreezeDriftText(bool freeze) {
        for (int i = 0; i < _driftText.Count; ++i) {
            GameObject go = _driftText[i];
            if (go != null) {
                go.SetActive(!freeze);
            }
        }
    }

    /// <summary>
    /// Destroys every tracked text that still exists, then empties the list.
    /// </summary>
    public void ClearDriftText() {
        for (int i = 0; i < _driftText.Count; ++i) {
            GameObject go = _driftText[i];
            if (go != null) {
                Destroy(go);
            }
        }
        _driftText.Clear();
    }

    /// <summary>
    /// The field is set to null, so a second call does nothing.
    /// </summary>
    public void StopAmbientSound() {
        if (_ambientSound != null) {
            _ambientSound.Stop();
            _ambientSound = null;
        }
    }

    /// <summary>
    /// Places the marker at the tile's screen position; Color(r, g, b) gives alpha 1.
    /// </summary>
    public void DisplayWalk(int x, int y, float r, float g, float b) {
        Vector3 tile = GameBoard.Instance.Tile2World(x, y);
        Vector3 pos = GameBoard.Instance.Camera.WorldToScreenPoint(tile);
        _walk.transform.position = pos;
        _walk.GetComponent<Image>().color = new Color(r, g, b);
        _walk.SetActive(true);
    }

    public void ClearWalk() {
        _walk.SetActive(false);
    }

    public GameObject GetTouchableBoard() {
        return _touchableBoard.gameObject;
    }

    public GameObject GetUnitSpawner() {
        return _spawner.gameObject;
    }

    /// <summary>
    /// Reads the mission's "scene" from the missions tuning, or returns "proto_level_01" when the
    /// mission isn't there.
    /// </summary>
    public string GetEnvironmentScene() {
        JObject mission = BoardLogic.MissionsTuning["Missions"][_currentMission] as JObject;
        if (mission == null) return "proto_level_01";
        return (string)mission["scene"];
    }

    public bool IsPauseMenuVisible() {
        return _pauseScreen.activeSelf;
    }

    public bool IsWaitingForAISpawn() {
        return _waitingForAIToSpawn > 0;
    }

    // button handlers

    public void OnSkillButton() {
        BoardLogic.Instance.ToggleSkill();
        UpdateSkillButton(BoardLogic.Instance.GetSelectedUnit());
    }

    /// <summary>
    /// On player 1's turn with actions left, a yes/no box asks first, and "no" (null callback)
    /// leaves the turn running. In every other case the turn ends at once.
    /// </summary>
    public void OnEndTurnButton() {
        if (BoardLogic.Instance.GetCurrentPlayer() == 1) {
            if (BoardLogic.Instance.HaveActionsLeft()) {
                ScreenManager.Instance.MsgBoxYesNo("ACTIONS LEFT", "You can still summon or move creatures. Are you sure you want to end this turn?", OnEndTurnButtonConfirmed, null);
            } else {
                OnEndTurnButtonConfirmed();
            }
        } else {
            OnEndTurnButtonConfirmed();
        }
    }

    /// <summary>
    /// After EndTurn every turn-dependent widget is refreshed, and input and buttons stay off if it
    /// is now the AI's turn.
    /// </summary>
    private void OnEndTurnButtonConfirmed() {
        EnableInput(true);
        BoardLogic.Instance.EndTurn();
        _spawning = BoardLogic.Instance.IsSpawningTurn();
        UpdateGameStateText();
        UpdateSpawnUnitSelected();
        UpdateSpawnPoints();
        DisplayButtons(!BoardLogic.Instance.IsAITurn());
        EnableInput(!BoardLogic.Instance.IsAITurn());
        EventRefreshSelectedUnit(null);
        RefreshTurnCount();
    }

    public void OnToggleDangerZone() {
        BoardLogic.Instance.ToggleDangerZone();
        RefreshDangerZoneButton();
    }

    public void RefreshDangerZoneButton() {
        _dangerZoneText.SetText(BoardLogic.Instance.IsDangerZoneVisible() ? "HIDE" : "SHOW");
    }

    private void RefreshTurnCount() {
        _turnCounter.SetText("TURN: " + BoardLogic.Instance.GetTurnCount());
    }

    /// <summary>
    /// The spawn button needs both display and a possible spawn. When shown, the skill button goes
    /// through UpdateSkillButton, which may still hide it.
    /// </summary>
    public void DisplayButtons(bool display) {
        _endTurnButton.gameObject.SetActive(display);

        bool possibleSpawn = display && BoardLogic.Instance.IsPossibleSpawn();
        _spawnButton.gameObject.SetActive(possibleSpawn);
        _mySpawnPoints.gameObject.SetActive(possibleSpawn);

        if (display) {
            UpdateSkillButton(BoardLogic.Instance.GetSelectedUnit());
        } else {
            _skillButton.gameObject.SetActive(display);
        }
    }

    public bool IsSpawnMenuOpen() {
        return _spawner.IsOpen();
    }

    /// <summary>
    /// Opening the spawner hides the preview and clears the board selection; the pick comes back
    /// through OnUnitToSpawnSelected.
    /// </summary>
    public void OnSpawnButton() {
        if (!_spawner.IsOpen()) {
            _unitToSpawn.Hide();
            _spawner.Show(OnUnitToSpawnSelected);
            BoardLogic.Instance.SelectUnit(null);
        } else {
            _spawner.Hide(false);
        }
    }

    /// <summary>
    /// Setting Time.timeScale to 0 freezes time-scaled play. Moving the panel to the last sibling
    /// makes it draw above the HUD.
    /// </summary>
    public void OnButtonPauseMenu() {
        Time.timeScale = 0;
        _pauseScreen.transform.SetAsLastSibling();
        _pauseScreen.SetActive(true);
    }

    public void OnButtonClosePauseMenu() {
        Time.timeScale = 1;
        _pauseScreen.SetActive(false);
    }

    /// <summary>
    /// Campaign restarts stop early if the energy check fails. Otherwise time scale is restored,
    /// the restart flag is set, and the HUD screen is popped and pushed again with the same mission
    /// and mode.
    /// </summary>
    public void OnButtonRestart() {
        if (_currentMode == "normal" || _currentMode == "hard") {
            if (!CampaignScreen.CheckEnergy(_currentMode, _currentMission)) {
                return;
            }
        }

        OnButtonClosePauseMenu();
        _restarting = true;
        ScreenManager.Instance.Pop(this);
        ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, new JObject() {
            ["mission"] = _currentMission,
            ["mode"] = _currentMode
        });
    }

    /// <summary>
    /// Quitting skips the defeat screen; PopScreen comes from the base screen.
    /// </summary>
    public void OnButtonQuitMission() {
        _showDefeat = false;
        PopScreen();
    }

    /// <summary>
    /// A new selection refreshes the skill button and detail panel and hides the comparison panel.
    /// </summary>
    public void EventRefreshSelectedUnit(Unit unit) {
        UpdateSkillButton(unit);
        _unitDetail.SetUnit(unit);
        _unitVS.Hide();
    }

    /// <summary>
    /// No attacker hides both panels; an attacker with no target shows only the detail panel; both
    /// show the comparison instead.
    /// </summary>
    public void EventShowUnitVS(Unit attacker, Unit target, bool skill) {
        if (attacker == null) {
            _unitDetail.Hide();
            _unitVS.Hide();
        } else if (target == null) {
            _unitDetail.gameObject.SetActive(true);
            _unitVS.Hide();
        } else {
            _unitVS.SetUnits(attacker, target, skill);
            _unitDetail.Hide();
        }
    }

    public void EventUnitSpawned() {
        UpdateSpawnPoints();
        UpdateSpawnUnitSelected();
    }

    /// <summary>
    /// A normal-mode win plays mission + "_win" first if the dialogue tuning has it; OnPop then
    /// reads _victory to choose the result screen.
    /// </summary>
    public void EventMissionCompleted(bool victory) {
        _victory = victory;
        if (victory && _currentMode == "normal") {
            string dialogue = _currentMission + "_win";
            if (BoardLogic.DialogueTuning["Dialogue"][dialogue] != null) {
                ScreenManager.Instance.PlayDialogue(dialogue, OnPostDialogueCompleted);
            } else {
                OnPostDialogueCompleted();
            }
        } else {
            OnPostDialogueCompleted();
        }
    }

    private void OnPostDialogueCompleted() {
        ScreenManager.Instance.Pop(this);
    }

    public void EventUnitToSpawnDeselected() {
        OnUnitToSpawnSelected(null);
    }

    /// <summary>
    /// Debug overlay with one label per cell, indexed through GetOffset, written with up to two
    /// decimals (1.234 gives "1.23", 0.5 gives "0.5"). Positive is green, negative red, zero white.
    /// It projects with Camera.main, not the board camera.
    /// </summary>
    public void DrawInfluence() {
        ClearInfluence();
        float[] mat = BoardLogic.Instance.DrawInfluence();
        for (int y = 0; y < BoardLogic.Instance.Height; ++y) {
            for (int x = 0; x < BoardLogic.Instance.Width; ++x) {
                int i = BoardLogic.Instance.GetOffset(x, y);
                string label = string.Format("{0:0.##}", mat[i]);
                Vector3 tile = GameBoard.Instance.Tile2World(x, y);
                Vector3 pos = UnityEngine.Camera.main.WorldToScreenPoint(tile);
                GameObject go = Instantiate(HUDTextPrefab, pos, Quaternion.identity, transform);
                TextMeshProUGUI ui = go.GetComponent<TextMeshProUGUI>();
                ui.SetText(label);
                ui.color = mat[i] > 0 ? Color.green : (mat[i] < 0 ? Color.red : Color.white);
                _influenceText.Add(go);
            }
        }
    }

    // events handlers

    private void WatchYouTube() {
        // Attached to the YouTube button in OnInit, dev builds only.
        MissionDefeatScreen.OnWatchYouTubeVideo(_currentMode, _currentMission);
    }

    // help functions

    private void ClearInfluence() {
        // Called before each redraw and from OnPop; destroys every label and empties the list.
        for (int i = 0; i < _influenceText.Count; ++i) {
            Destroy(_influenceText[i]);
        }
        _influenceText.Clear();
    }
}
