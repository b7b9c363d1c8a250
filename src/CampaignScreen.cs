/*
 * Drives the campaign map and its mission-intro popup. OnRefresh binds each mission node to a
 * mission name and a click handler, moves the Player marker onto the next mission's node and
 * scrolls the map toward that node. Clicking a node or the marker runs OnClickMission and
 * DisplayMissionInfo, which fill the popup for the selected difficulty. _selectedDifficulty and
 * _currentMissionIndex are shared by the popup, the difficulty toggle and OnClick. OnClick derives
 * the difficulty again, checks energy and pushes the HUD screen. OnInit must run first, since
 * every other method uses the child references it caches.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Collections;

public class CampaignScreen : UIScreenWithBack
{
    public GameObject MissionSelectionNodePrefab;
    /// <summary>
    /// OnInit reassigns this from the Scroll/Viewport/map/missions path, so any Inspector value is
    /// replaced.
    /// </summary>
    public GameObject _missionList;        // A list of missions in the tree
    /// <summary>
    /// Marker that OnRefresh parents to the next mission's node; clicking it opens that mission's
    /// popup.
    /// </summary>
    public Button Player;

    private ScrollRect _scroller;
    private GameObject _missionInfo;       // Popup that shows info for the current mission
    private TextMeshProUGUI _missionIndexText;
    private TextMeshProUGUI _missionNameText;
    private TextMeshProUGUI _missionObjectiveText;
    private TextMeshProUGUI _missionRewardsText;
    private TextMeshProUGUI _missionIDText;
    private TextMeshProUGUI _missionEnergyCost;
    private Image _difficultyButton;
    private TextMeshProUGUI _difficultyHard;
    private TextMeshProUGUI _difficultyNormal;
    private GameObject _coinRewards;
    private Button _playButton;

    private enum Difficulty { Normal, Hard }
    /// <summary>
    /// Zero-based mission index shown in the popup; OnButtonToggleDifficulty redisplays it after
    /// switching difficulty.
    /// </summary>
    private int _currentMissionIndex;  // Index of the mission in the campaign
    /// <summary>
    /// Set in Start; until then OnRefresh leaves the scroller's enabled state to the SetScrolling
    /// coroutine.
    /// </summary>
    private bool _started;
    private bool _showDebugNames;
    /// <summary>
    /// Reset to Hard whenever hard is unlocked, both on refresh and when the popup closes, so the
    /// popup opens on Hard by default.
    /// </summary>
    private Difficulty _selectedDifficulty;

    public override void OnInit()
    {
        // All paths are relative to this screen's hierarchy; the popup fields are looked up under
        // MissionIntro/PopupPanel.
        _scroller = UnityInterface.FindChild<ScrollRect>(gameObject, "Scroll");
        _missionList = (GameObject)UnityInterface.FindChild(gameObject, "Scroll/Viewport/map/missions");
        _missionInfo = (GameObject)UnityInterface.FindChild(gameObject, "MissionIntro");

        var popup = (GameObject)UnityInterface.FindChild(_missionInfo, "PopupPanel");
        _missionIndexText = UnityInterface.FindChild<TextMeshProUGUI>(popup, "BattleNum");
        _missionNameText = UnityInterface.FindChild<TextMeshProUGUI>(popup, "Title");
        _missionObjectiveText = UnityInterface.FindChild<TextMeshProUGUI>(popup, "Description");
        _missionRewardsText = UnityInterface.FindChild<TextMeshProUGUI>(popup, "Coins/Amount");
        _missionIDText = UnityInterface.FindChild<TextMeshProUGUI>(popup, "MissionID");

        _difficultyButton = UnityInterface.FindChild<Image>(popup, "Difficulty");
        _difficultyHard = UnityInterface.FindChild<TextMeshProUGUI>(popup, "Hard");
        _difficultyNormal = UnityInterface.FindChild<TextMeshProUGUI>(popup, "Normal");

        _coinRewards = (GameObject)UnityInterface.FindChild(popup, "Coins");

        _playButton = UnityInterface.FindChild<Button>(popup, "FancyButton");
        // The energy cost label lives inside the play button, not directly under the popup panel.
        _missionEnergyCost = UnityInterface.FindChild<TextMeshProUGUI>(_playButton.gameObject, "EnergyCost");
    }

    public override void OnPush(object data)
    {
        ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(true);
        // Hiding the popup on push makes the screen open on the map rather than on the last
        // mission shown.
        _missionInfo.SetActive(false);
        ScreenManager.Instance.PlayMusic(false);
    }

    public override void OnPop()
    {
    }
    
    private void Start()
    {
        _started = true;
    }
    
    public override void OnRefresh()
    {
        var scrollAmount = 0f;
        // When hard is unlocked, node names and the next-mission marker follow hard progress;
        // otherwise they follow normal progress.
        var hardAvailable = Campaign.IsHardUnlocked();
        var difficulty = hardAvailable ? "hard" : "normal";
        var playerMissionIndex = Campaign.GetNextMission(difficulty);
        var missions = Campaign.GetMissions(difficulty);
        var playerVisible = false;
        if (missions != null)
        {
            // Children are in reverse order of missions: with 10 children, mission 0 is child 9
            // and mission 9 is child 0. Each child index i also reads missions[i].
            for (var i = 0; i < _missionList.transform.childCount; ++i)
            {
                var node = _missionList.transform.GetChild(_missionList.transform.childCount - i - 1).gameObject;
                var missionNode = node.GetComponent<MissionSelectionNode>();
                var missionName = (string)missions[i];
                // A per-iteration copy is needed because a C# for-loop variable is shared across
                // iterations; capturing i directly would give every handler its final value.
                var missionIndex = i;
                missionNode?.SetMissionInfo(missionName, () => OnClickMission(missionIndex), hardAvailable);
                if (i != playerMissionIndex)
                {
                    continue;
                }
                Player.transform.SetParent(missionNode.transform, false);
                // Clearing first keeps handlers from piling up across repeated refreshes.
                Player.onClick.RemoveAllListeners();
                Player.onClick.AddListener(() => OnClickMission(missionIndex));
                playerVisible = true;
                // Only the next mission's node feeds the scroll target; if none matches,
                // scrollAmount stays 0.
                scrollAmount = missionNode.GetComponent<RectTransform>().anchoredPosition.y;
            }
        }

        // Normalized position is (nodeY - canvasHeight/2) / (listHeight - canvasHeight). Example:
        // node y 1500, canvas 1000, list 4000 gives 1000/3000 ≈ 0.33. With no marker node it
        // becomes -500/3000 and is clamped to 0.
        var correctedCanvasHeight = Utils.CorrectCanvasHeight(1.0f);
        scrollAmount -= correctedCanvasHeight / 2.0f;

        var missionListHeight = _missionList.GetComponent<RectTransform>().sizeDelta.y;
        missionListHeight -= correctedCanvasHeight;

        float yPos = scrollAmount / missionListHeight;

        if (yPos < 0.0f) yPos = 0.0f;
        if (yPos > 1.0f) yPos = 1.0f;

        _scroller.verticalNormalizedPosition = yPos;
        // The same offset is applied again one frame later by the coroutine, which also sets
        // whether the scroller is enabled.
        ScreenManager.Instance.StartCoroutine(SetScrolling(yPos));

        Player.gameObject.SetActive(playerVisible);
        _selectedDifficulty = hardAvailable ? Difficulty.Hard : Difficulty.Normal;

        // Scrolling stays disabled while a tutorial is active, so the player cannot drag the map.
        if (_started)
        {
            var activeTutorial = Tutorial.Instance.GetActiveTutorial() != null;
            _scroller.enabled = !activeTutorial;
        }
    }

    private IEnumerator SetScrolling(float offset)
    {
        // Waits one frame before setting the scroller's enabled state and reapplying the offset.
        yield return null;
        var activeTutorial = Tutorial.Instance.GetActiveTutorial() != null;
        _scroller.enabled = !activeTutorial;
        _scroller.verticalNormalizedPosition = offset;
    }
    
    // Gets the button for a mission.
    // Used by tutorial system
    public GameObject GetButtonForMission(string campaign, string missionName)
    {
        // Uses the same reversed child mapping as OnRefresh, so mission index 0 is the last child.
        var missionIndex = Campaign.GetMissionIndex(campaign, missionName);
        var childIndex = _missionList.transform.childCount - missionIndex - 1;
        return _missionList.transform.GetChild(childIndex).gameObject;
    }

    public GameObject GetPlayerButton()
    {
        return Player.gameObject;
    }

    public GameObject GetPlayButton()
    {
        return _playButton.gameObject;
    }

    public GameObject GetMissionInfoButton()
    {
        return _missionInfo.gameObject;
    }

    public GameObject GetMissionInfoCloseButton()
    {
        return (GameObject)UnityInterface.FindChild(_missionInfo.gameObject, "PopupPanel/CloseButton");
    }

    public void ShowDebugNames()
    {
        // Each call inverts the flag that IsDebugNames returns.
        _showDebugNames = !_showDebugNames;
        
    }

    public bool IsDebugNames()
    {
        return _showDebugNames;
    }

    public bool IsMissionIntroVisible()
    {
        // activeSelf reports only the popup's own flag, not whether its parents are active.
        return _missionInfo.activeSelf;
    }
    // END TUTORIAL THINGS

    public static bool CheckEnergy(string campaign, string missionName)
    {
        // Compares the "campaign" energy pool at server time with the mission's cost. When short,
        // it shows a box with an empty body and registers RefreshEnergyText so the popup can
        // regenerate its text with a countdown.
        var energyCost = Campaign.GetEnergyCost(campaign, missionName);
        var energy = Energy.Calculate("campaign", ServerTime.Get());
        if (energy < energyCost)
        {
            ScreenManager.Instance.MsgBoxOk("FOOD", "", null);
            ScreenManager.Instance.PopupScreen.SetRefreshText(RefreshEnergyText);
            return false;
        }
        return true;
    }

    private static string RefreshEnergyText()
    {
        // Rebuilt on each refresh so the countdown to the next +1 Food stays current.
        var timeUntilRecharge = Energy.GetTimeUntilRecharge("campaign", ServerTime.Get());
        return "You don't have enough Food to play this Encounter.\n\n" +
                "Food recharges over time.\n\n" +
                "+1 Food in " + Utils.FormatTime(timeUntilRecharge);
    }

    private void OnClickMission( int missionIndex )
    {
        // Plays the selection sound before opening the popup.
        ScreenManager.Audio.interfaceSFX.buttonselectcampaign.Play();
        DisplayMissionInfo( missionIndex );
    }

    private void DisplayMissionInfo( int missionIndex )
    {
        _missionInfo.SetActive(true);

        _currentMissionIndex = missionIndex;

        // Hard applies only if hard is unlocked overall and the hard mission at this same index is
        // unlocked; otherwise the popup shows the normal mission and the toggle is hidden.
        var hardAvailable = Campaign.IsHardUnlocked() && Campaign.IsUnlocked("hard", Campaign.GetMissionName("hard", missionIndex));
        var difficulty = hardAvailable && _selectedDifficulty == Difficulty.Hard ? "hard" : "normal";
        var missionName = Campaign.GetMissionName(difficulty, missionIndex);
        var missionPrintName = Campaign.GetMissionPrintName(missionName);
        var missionObjectiveText = Campaign.GetVictoryConditionsText(missionName);

        // The label is one-based: index 0 shows "ENCOUNTER 1".
        _missionIndexText.SetText("ENCOUNTER "  + (missionIndex + 1));
        _missionNameText.SetText(missionPrintName.ToUpper());
        _missionObjectiveText.SetText(missionObjectiveText);
        // Only dev builds show the internal mission name; other builds clear the label.
        if (BuildConfig.IsDev)
        {
            _missionIDText.SetText(missionName);
        }
        else
        {
            _missionIDText.SetText("");
        }
        RefreshDifficultyButton(hardAvailable);
        var gold = Campaign.GetGoldRewarded(difficulty, missionName);
        // A reward of zero or less hides the coin row instead of showing 0.
        if (gold <= 0)
        {
            _coinRewards.SetActive(false);
        }
        else
        {
            _coinRewards.SetActive(true);
            _missionRewardsText.SetText(gold.ToString());
        }

        // Replacing the listener makes Play start only the mission last displayed.
        _playButton.onClick.RemoveAllListeners();
        // Captures the mission name resolved for the difficulty shown when the popup was filled.
        _playButton.onClick.AddListener(() => OnClick(missionName));

        int energyCost = Campaign.GetEnergyCost(difficulty, missionName);
        _missionEnergyCost.SetText(energyCost.ToString());
    }

    public void OnButtonCloseMissionInfo()
    {
        _missionInfo.SetActive(false);
        // Closing also drops any manual toggle, so the next popup starts from the default
        // difficulty.
        _selectedDifficulty = Campaign.IsHardUnlocked() ? Difficulty.Hard : Difficulty.Normal;
    }

    /// <summary>
    /// With hard unavailable, the toggle image and both labels are hidden. Otherwise Normal mirrors
    /// the image horizontally (x scale -1) and each state turns the selected label black and the
    /// other grey.
    /// </summary>
    private void RefreshDifficultyButton(bool hardAvailable)
    {
        if (!hardAvailable)
        {
            _difficultyButton.gameObject.SetActive(false);
            _difficultyNormal.gameObject.SetActive(false);
            _difficultyHard.gameObject.SetActive(false);
            return;
        }

        _difficultyButton.gameObject.SetActive(true);
        _difficultyNormal.gameObject.SetActive(true);
        _difficultyHard.gameObject.SetActive(true);

        if (_selectedDifficulty == Difficulty.Normal)
        {
            _difficultyButton.transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
            _difficultyNormal.color = Color.black;
            _difficultyHard.color = new Color(0.5f, 0.5f, 0.5f);
        }
        else
        {
            _difficultyButton.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            _difficultyHard.color = Color.black;
            _difficultyNormal.color = new Color(0.5f, 0.5f, 0.5f);
        }
    }

    public void OnButtonToggleDifficulty()
    {
        if (_selectedDifficulty == Difficulty.Normal)
        {
            _selectedDifficulty = Difficulty.Hard;
        } 
        else 
        {
            _selectedDifficulty = Difficulty.Normal;
        }

        // Redisplaying the same index refreshes the name, rewards, energy cost and toggle for the
        // new difficulty.
        DisplayMissionInfo(_currentMissionIndex);
    }

    private void OnClick(string missionName)
    {
        // Derives the difficulty again from the current selection and unlock state, using the
        // captured mission name.
        var hardAvailable = Campaign.IsHardUnlocked() && Campaign.IsUnlocked("hard", missionName);
        var difficulty = hardAvailable && _selectedDifficulty == Difficulty.Hard ? "hard" : "normal"; 
        // If energy is short, the popup stays open and nothing is pushed.
        if (!CheckEnergy(difficulty, missionName))
        {
            return;
        }
        // The HUD screen receives the mission name and the difficulty string as "mission" and
        // "mode".
        ScreenManager.Instance.Push( ScreenManager.Instance.HUDScreen, new JObject
        {
            ["mission"] = missionName,
            ["mode"] = difficulty
        } );

        _missionInfo.SetActive( false );
    }
}
