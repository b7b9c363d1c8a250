/*
 * Acts as the top-level hub screen: OnInit finds the buttons, pip markers, golem and options
 * widget, and OnRefresh shows or hides them from the current unlock and pip state. Each navigation
 * button pushes another ScreenManager screen with null data. Other buttons open the options panel
 * or external pages in the system browser.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class HomeScreen : UIScreenTopLevel
{
    Button _passiveButton;
    Image _fishingPole;
    Button _cratesButton;
    GolemWidget _golem;
    public OptionsWidget Options;
    GameObject _pipMarketplace;
    GameObject _pipUnits;
    GameObject _pipPlayer;
    GameObject _pipPassive;
    TextMeshProUGUI _playerName;

    public override void OnInit()
    {
        _passiveButton = UnityInterface.FindChild<Button>(gameObject, "bg_pieces/passive_button");
        _fishingPole = UnityInterface.FindChild<Image>(gameObject, "bg_pieces/staff");
        _cratesButton = UnityInterface.FindChild<Button>(gameObject, "bg_pieces/market_button");
        _golem = UnityInterface.FindChild<GolemWidget>(gameObject, "golem");
        Options = UnityInterface.FindChild<OptionsWidget>(gameObject, "settings");
        Options.Init();

        // Market and fishing pips are found under their buttons, so they are hidden whenever that
        // button is hidden.
        _pipMarketplace = (GameObject)UnityInterface.FindChild(_cratesButton.gameObject, "pip");
        _pipPassive = (GameObject)UnityInterface.FindChild(_passiveButton.gameObject, "pip");
        _pipUnits = (GameObject)UnityInterface.FindChild(gameObject, "bg_pieces/units_button/pip");
        _pipPlayer = (GameObject)UnityInterface.FindChild(gameObject, "bg_pieces/player_button/pip");

        _playerName = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "bg_pieces/player_button/Banner/text");
    }

    public override void OnPush(object data)
    {
        // Options always start closed when this screen is pushed.
        Options.Hide();
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        _golem.Refresh();
        _playerName.SetText(Player.GetName().ToUpper());

        var passiveUnlocked = Passive.IsUnlocked();
        _passiveButton.gameObject.SetActive(passiveUnlocked);
        // The pole decoration follows the passive-income unlock so it never shows without its
        // button.
        _fishingPole.gameObject.SetActive(passiveUnlocked);

        var cratesUnlocked = Crates.IsUnlocked();
        _cratesButton.gameObject.SetActive(cratesUnlocked);

        ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(true);
        // Passes null rather than a previewed player document, unlike EquipmentScreen's previews.
        ScreenManager.Instance.PlayerAvatar.RefreshPlayer(null);

        // Every pip is suppressed while a tutorial runs, even when its area is pipped.
        _pipMarketplace.SetActive(Pips.IsMarketplacePipped() && !Pips.InTutorial());
        _pipPassive.SetActive(Pips.IsFishingPipped() && !Pips.InTutorial());
        _pipPlayer.SetActive(Pips.IsPlayerPipped() && !Pips.InTutorial());
        _pipUnits.SetActive(Pips.IsUnitsPipped() && !Pips.InTutorial());
    }

    public void OnButtonPlayer()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.PlayerScreen, null);
    }

    public void OnButtonSkillTree()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.SkillTreeScreen, null);
    }

    public void OnButtonUnits()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.UnitListScreen, null);
    }

    public void OnButtonCampaign()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen, null);
    }

    public void OnButtonCrates()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.CratesScreen, null);
    }

    public void OnButtonPassive()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.PassiveIncomeScreen, null);
    }

    public void OnButtonDebugMissions()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.DebugMissionScreen, null);
    }

    public void OnButtonOptions()
    {
        Options.Show();
    }

    public void OnButtonPrivacyPolicy()
    {
        UnityEngine.Application.OpenURL("https://www.studio.example/privacy-policy/");
    }

    public void OnButtonTermsOfUse()
    {
        UnityEngine.Application.OpenURL("https://www.studio.example/termsofuse/");
    }

    public void OnButtonFeedback()
    {
        var deviceId = UnityEngine.SystemInfo.deviceUniqueIdentifier;
        // The device's unique identifier is appended after "~" to the survey address, so responses
        // can be told apart by device.
        var url = "https://www.surveylegend.com/survey/#/YOUR_SURVEY_ID~" + deviceId;
        UnityEngine.Application.OpenURL(url);
    }

    public void Test()
    {
        ScreenManager.Instance.PlayDialogue("FTUE02_before", null);
    }
}
