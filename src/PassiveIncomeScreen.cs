/*
 * Shows two passive income panels, one for talent points and one for coins, and lets the player
 * restart or collect passive income. OnRefresh sets the panel types, and Update refreshes both
 * panels every frame. Each button runs a command and passes the returned reward object to
 * PresentRewards.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PassiveIncomeScreen : UIScreenWithBack
{
    // Start of UIScreen overrides

    PassiveIncomePanel _talentPanel;
    PassiveIncomePanel _coinsPanel;

    public override void OnInit()
    {
        _talentPanel = UnityInterface.FindChild<PassiveIncomePanel>(gameObject, "TalentPanel");
        _coinsPanel = UnityInterface.FindChild<PassiveIncomePanel>(gameObject, "CoinsPanel");
    }

    public override void OnPush(object data)
    {
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        // The types are set again on every refresh, not once in OnInit.
        _talentPanel.SetType("skillpoint");
        _coinsPanel.SetType("regular");
    }

    // Personal methods:

    void InternalRefresh()
    {
        _talentPanel.Refresh(false);
        _coinsPanel.Refresh(false);
    }

    void Update()
    {
        // Runs every frame so the panels stay current without being refreshed by hand.
        InternalRefresh();      // for now let's try refreshing during update.
    }
    
    public void OnButtonStartRegular()
    {
        JObject rewards = Commands.RestartPassive("regular");

        PresentRewards(rewards);
    }

    public void OnButtonStartUnitXP()
    {
        JObject rewards = Commands.RestartPassive("unitxp");

        PresentRewards(rewards);
    }

    public void OnButtonStartSkillPoints()
    {
        JObject rewards = Commands.RestartPassive("skillpoint");

        PresentRewards(rewards);
    }

    public void OnButtonCollect()
    {
        JObject rewards = Commands.CollectPassive();
        PresentRewards(rewards);
    }

    /// <summary>
    /// A non-empty result opens the item unlock screen with either "regular" or, failing that,
    /// "skillpoint", never both. A null or empty result re-runs OnRefresh instead. A result holding
    /// neither key, such as {"unitxp":5}, shows nothing and skips the refresh.
    /// </summary>
    void PresentRewards(JObject rewards)
    {
        if (rewards != null && rewards.Count > 0)
        {
            if (rewards["regular"] != null)
            {
                ScreenManager.Instance.ItemUnlock.SetItem("regular", (int)rewards["regular"]);
            }
            else if (rewards["skillpoint"] != null)
            {
                ScreenManager.Instance.ItemUnlock.SetItem("skillpoint", (int)rewards["skillpoint"]);
            }
        }
        else
        {
            OnRefresh();
        }
    }
}
