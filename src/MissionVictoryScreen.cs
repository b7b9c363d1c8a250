/*
 * Shows a finished mission's result, grants its rewards, animates the XP gain and sends coins to
 * the header. OnPush records the mission and the player's XP and level before any reward. The
 * first OnRefresh runs the EndMission command once and starts the "mission_victory" animation,
 * whose events call OnProgressBar. Update then eases the bar from the old XP to the new over
 * ProgressBarTime, playing the level-up effect once if the level changes. After an optional
 * LevelUpDelay wait, "mission_victory_2" plays. Claiming spawns coins, pops the screen and hands
 * the first unlocked unit or item to its unlock screen.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionVictoryScreen : UIScreen
{
    /// <summary>
    /// Shared instance filled with Set before it is passed to Push; the defeat screen also casts
    /// its push data to this type.
    /// </summary>
    public static Data sData = new Data();
    public class Data
    {
        public string campaign;
        public string mission;
        public bool victory;

        public void Set(string c, string m, bool v)
        {
            campaign = c;
            mission = m;
            victory = v;
        }
    }

    public GameObject CoinPrefab;
    public float ProgressBarTime = 0.5f;
    public int NumCoins = 10;
    public float LevelUpDelay = 2.0f;

    GameObject _rewardsWidget;
    ProgressBar _progressBar;
    TextMeshProUGUI _rewardAmount;

    Animator _animator;

    string _campaign;
    string _mission;

    bool _victory;
    bool _ranCommand;
    JObject _rewards;

    int _initialXP;
    int _initialLevel;
    Utils.Ease _xpEase;
    bool _animatingProgressBar = false;
    bool _triggeredLevelUp = false;

    public override void OnInit()
    {
        _rewardsWidget = (GameObject)UnityInterface.FindChild(gameObject, "Reward");

        _progressBar = UnityInterface.FindChild<ProgressBar>(gameObject, "ProgressBar");

        _rewardAmount = UnityInterface.FindChild<TextMeshProUGUI>(_rewardsWidget, "Amount");

        _animator = GetComponent<Animator>();
    }


    public override void OnPush(object data)
    {
        MissionVictoryScreen.Data sdata = (MissionVictoryScreen.Data)data;
        _campaign = sdata.campaign;
        _mission = sdata.mission;
        _victory = sdata.victory;

        // Read before OnRefresh runs EndMission, so the bar can animate from the values the player
        // had before the rewards.
        _initialXP = PlayerLevel.GetXP();
        _initialLevel = PlayerLevel.Get();

        // Reset so that each new push runs EndMission again.
        _ranCommand = false;
        _rewards = null;

        ScreenManager.Audio.music.gameplayWinSting.Play();
    }

    public override void OnPop()
    {
        GameBoard.Instance.Unload(false);
        ScreenManager.Instance.PlayMusic(false);     // stop our ambient audio NOW because we're no longer in battle
        ScreenManager.Instance.HUDScreen.StopAmbientSound();
    }

    public override void OnRefresh()
    {
        // Refreshes after the first reuse the stored rewards instead of ending the mission a
        // second time.
        if (!_ranCommand)
        {
            _ranCommand = true;
            _rewards = Commands.EndMission(_campaign, _mission, _victory, BoardLogic.Instance.GetUnitsSpawned());
        }

        _triggeredLevelUp = false;

        // Shows the pre-reward XP until OnProgressBar starts the ease.
        _progressBar.RefreshXP(_initialXP);

        // A reward object without "regular" shows 0.
        int reward = Utils.JSONGet(_rewards, "regular", 0);
        _rewardAmount.SetText(reward.ToString());

        _animator.Play("mission_victory");      // Play SOME animation so the clock starts running. Animation events drive the flow of the screen from here.

        ScreenManager.Instance.Header.DisablePlayerButton();
    }

    void Update()
    {
        // Drive eased progress bar here:
        if (_animatingProgressBar)
        {
            // Each frame converts the current eased XP to a level. Crossing a level boundary part
            // way through the bar plays the level-up effect once, because _triggeredLevelUp guards
            // it.
            int xp = (int)_xpEase.EaseIn();     // interpolate XP.

            PlayerLevel.LevelInfo curInfo = PlayerLevel.CalculateLevelInfo(xp);
            if (curInfo.level != _initialLevel)
            {
                if (!_triggeredLevelUp)
                {
                    _triggeredLevelUp = true;
                    ScreenManager.Instance.LevelUp.Play();
                }
            }

            _progressBar.RefreshXP(xp);
        }
    }


    /// <summary>
    /// PlayerLevel already holds the post-reward values here, because EndMission ran in OnRefresh,
    /// so the ease goes from the captured XP to the new XP.
    /// </summary>
    public void OnProgressBar()
    {
        int newXP = PlayerLevel.GetXP();
        int newLevel = PlayerLevel.Get();

        _animatingProgressBar = true;
        _xpEase = new Utils.Ease(_initialXP, newXP, ProgressBarTime, OnProgressBarComplete);

        ScreenManager.Audio.presentation.currXPup.Play();
    }

    /// <summary>
    /// Run by the ease when it finishes. A level-up delays the coin step by LevelUpDelay seconds.
    /// </summary>
    void OnProgressBarComplete()
    {
        _animatingProgressBar = false;

        if (_triggeredLevelUp)
        {
            StartCoroutine(WaitForLevelUp());
            return;
        }

        EnterCoin();
    }

    void EnterCoin()
    {
        _animator.Play("mission_victory_2");
    }

    /// <summary>
    /// Polls once per frame against game time until LevelUpDelay seconds pass, then refreshes the
    /// header so the new level shows before the coin step.
    /// </summary>
    IEnumerator WaitForLevelUp()
    {
        float t = Time.time;
        while (Time.time - t < LevelUpDelay)
        {
            yield return null;
        }

        ScreenManager.Instance.Header.RefreshPlayer();

        EnterCoin();
    }

    public void OnButtonClaim()
    {
        SpawnCoins(NumCoins);

        // Popping unloads the board through OnPop. _rewards is still held afterwards, so the
        // unlock below can read it.
        ScreenManager.Instance.Pop(this);

        if (_rewards != null)
        {
            // Only the first unit is shown. Items are checked only when there are no units, and
            // only the first item is shown.
            if (_rewards["units"] != null)
            {
                string name = (string)_rewards["units"][0];
                ScreenManager.Instance.UnitUnlock.SetUnit(name);
            }
            else if (_rewards["items"] != null)
            {
                string name = (string)_rewards["items"][0];
                ScreenManager.Instance.ItemUnlock.SetItem(name, 1);
            }
        }
    }

    public void SpawnCoins(int numCoins)
    {
        // A fixed screen point is used when there is no reward widget.
        Vector3 sourcePos = (_rewardsWidget != null) ? _rewardsWidget.transform.position : new Vector3(250, 500, 0);

        SpawnCoins(numCoins, sourcePos);
    }

    /// <summary>
    /// Static, so any screen can call it. Every coin is parented to the header, uses the victory
    /// screen's CoinPrefab and starts at the same point. The sound plays once per call, even for
    /// zero coins.
    /// </summary>
    public static void SpawnCoins(int numCoins, Vector3 coinPos)
    {
        for (int i = 0; i < numCoins; ++i)
        {
            Vector3 finalPos = coinPos;

            GameObject coin = GameObject.Instantiate(ScreenManager.Instance.MissionVictoryScreen.CoinPrefab, finalPos, Quaternion.identity, ScreenManager.Instance.Header.transform);
            CoinCollect cc = coin.GetComponent<CoinCollect>();
            cc.Init(finalPos, false);
        }
        ScreenManager.Audio.presentation.currRegularup.Play();
    }

    public override bool CanGoBack()
    {
        return true;
    }

    public override void OnBack()
    {
        ScreenManager.Instance.PromptToQuit();
    }
}
