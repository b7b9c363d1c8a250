/*
 * The top bar: it shows gold, food (energy), talent points and player level, plus a tutorial stage
 * label in dev builds. Refresh must run before RefreshSkillpoints, RefreshPlayer and Update,
 * because it performs the one-time child lookups they depend on. Gold changes are animated:
 * Refresh starts an ease from the last recorded amount to the new one, and Update feeds the eased
 * value to the gold widget each frame. OnCountUpDone then snaps the display to inventory and
 * stops. The info buttons open message boxes, and the food one attaches a live recharge countdown
 * when food is below its cap.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Header : MonoBehaviour
{
    public float GoldCountTime = 0.5f;

    /// <summary>
    /// -1 means no gold amount has been recorded yet, which selects the instant first draw in
    /// Refresh.
    /// </summary>
    private int _regular = -1;
    private CurrencyEntry _regularWidget;
    private CurrencyEntry _energyWidget;
    private CurrencyEntry _unitxpWidget;
    private TextMeshProUGUI _level;
    private TextMeshProUGUI _tutorial;
    private Button _playerButton;
    private Utils.Ease _regularEase;
    /// <summary>
    /// True while _regularEase is animating gold. Update reads the ease only while this is set.
    /// </summary>
    private bool _countingUp;

    public CurrencyEntry Regular
    {
        get { return _regularWidget; }
    }

    public CurrencyEntry EnergyPoints
    {
        get { return _energyWidget; }
    }

    public CurrencyEntry SkillPoints
    {
        get { return _unitxpWidget; }
    }

    public void Refresh()
    {
        if (_regularWidget == null)
        {
            _regularWidget = UnityInterface.FindChild<CurrencyEntry>(gameObject, "Regular");
            _energyWidget = UnityInterface.FindChild<CurrencyEntry>(gameObject, "Energy");
            _unitxpWidget = UnityInterface.FindChild<CurrencyEntry>(gameObject, "UnitXP");
            _level = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "PlayerLevel/Level");
            _tutorial = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "tutorial");
            _playerButton = UnityInterface.FindChild<Button>(gameObject, "PlayerLevel");
        }

        // Each refresh re-enables the player button, undoing DisablePlayerButton.
        _playerButton.interactable = true;

        var newRegular = Inventory.Get("regular");
        if(_regular < 0)
        {
            //initial load
            _regularWidget.SetCurrency(newRegular);
        }
        else if(_regular != newRegular)
        {
            //update
            _countingUp = true;
            // For example, a change from 100 to 250 gold counts up over GoldCountTime (0.5 s by
            // default). A second change in mid-count restarts the ease from the last recorded
            // amount, not from the value on screen.
            _regularEase = new Utils.Ease(_regular, newRegular, GoldCountTime, OnCountUpDone);
        }
        // The amount is recorded even when unchanged, so the next Refresh compares against the
        // latest inventory value.
        _regular = newRegular;

        RefreshEnergy();
        RefreshSkillpoints();
        RefreshPlayer();
    }

    public void RefreshEnergy()
    {
        // Energy for the "campaign" pool is calculated from server time rather than read from a
        // stored count, so repeated calls can give different values.
        var energyPoints = Energy.Calculate("campaign", ServerTime.Get());
        if (_energyWidget == null)
        {
            _energyWidget = UnityInterface.FindChild<CurrencyEntry>(gameObject, "Energy");
        }
        _energyWidget.SetCurrency(energyPoints);
    }

    public void RefreshSkillpoints()
    {
        var skillpoints = Inventory.Get("skillpoint");
        // This uses the widget found in Refresh.
        _unitxpWidget.SetCurrency(skillpoints);
    }

    public void RefreshPlayer()
    {
        var playerLevel = PlayerLevel.Get();
        _level.SetText(playerLevel.ToString());
    }

    private void Update()
    {
        if(_countingUp)
        {
            // The eased value is truncated to an int, and CurrencyEntry redraws only when that
            // whole number changes.
            var updated = (int)_regularEase.EaseIn();
            _regularWidget.SetCurrency(updated);
        }

        // Outside dev builds the tutorial label is always blank.
        if(BuildConfig.IsDev)
        {
            var tutorial = Tutorial.Instance.GetActiveTutorial();
            if (tutorial != null)
            {
                _tutorial.SetText(tutorial.GetCurrentStage().GetName());
            }
            else
            {
                _tutorial.SetText("");
            }
        }
        else
        {
            _tutorial.SetText("");
        }
    }

    private void OnCountUpDone()
    {
        // This snaps to the current inventory gold, which can differ from the ease target if gold
        // changed during the count.
        _regularWidget.SetCurrency(Inventory.Get("regular"));
        _countingUp = false;
    }

    public GameObject GetPlayerButton()
    {
        if (_playerButton == null)
        {
            // The button is looked up lazily here too, because this can be called before Refresh.
            _playerButton = UnityInterface.FindChild<Button>(gameObject, "PlayerLevel");
        }

        return _playerButton.gameObject;
    }

    public void OnButtonPlayer()
    {
        // This check avoids pushing the player screen on top of itself.
        if(ScreenManager.Instance.GetTopScreen() != ScreenManager.Instance.PlayerScreen)
        {
            ScreenManager.Instance.Push(ScreenManager.Instance.PlayerScreen, null);
        }
    }

    public void DisablePlayerButton()
    {
        _playerButton.interactable = false;
    }

    public void OnButtonEnergy()
    {
        var points = Energy.Calculate("campaign", ServerTime.Get());
        var cap = Energy.GetCap("campaign");

        // Both branches show the same message. Only below the cap is a refresh text provider
        // attached to the popup screen.
        if (points >= cap)
        {
            ScreenManager.Instance.MsgBoxOk("FOOD", "Food is used to take on Encounters in the Campaign.\n\nFood recharges over time.\n\n", null);
            
        }
        else
        {
            ScreenManager.Instance.MsgBoxOk("FOOD", "Food is used to take on Encounters in the Campaign.\n\nFood recharges over time.\n\n", null);

            ScreenManager.Instance.PopupScreen.SetRefreshText(RefreshEnergyText);
        }
    }

    private static string RefreshEnergyText()
    {
        // Builds the food message followed by "+ 1 Food in " and the formatted time until the next
        // recharge.
        var left = Energy.GetTimeUntilRecharge("campaign", ServerTime.Get());
        return "Food is used to take on Encounters in the Campaign.\n\nFood recharges over time.\n\n+ 1 Food in " + Utils.FormatTime(left);
    }

    public void OnButtonGold()
    {
        ScreenManager.Instance.MsgBoxOk("GOLD", "Gold is used to purchase and break stones.\n\nBreaking stones gets you more creatures and items!\n\nGold is earned by completing Campaign Encounters and by Fishing.", null);
    }

    public void OnButtonUnitXP()
    {
        ScreenManager.Instance.MsgBoxOk("TALENT POINTS", "Talent points can unlock Nodes in the Talent Tree.\n\nUnlock nodes to equip new types of items!\n\nTalent points are earned by levelling up and by Fishing.", null);
    }
}
