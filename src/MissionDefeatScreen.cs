/*
 * Shows the defeat result for a mission and lets the player retry it or open a help video. OnPush
 * takes the campaign and mission from a MissionVictoryScreen.Data object, shows the video button
 * only when the mission's tuning has a "youtube" entry and the player has lost it at least three
 * times, and shows the energy cost of a restart. Restart pops this screen and pushes the HUD
 * screen with the same mission and mode. Popping by any route unloads the board and stops the
 * music and ambient sound.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MissionDefeatScreen : UIScreen
{
    GameObject _videoButton;

    string _campaign;
    string _mission;

    TextMeshProUGUI _restartCost;

    public override void OnInit()
    {
        _videoButton = (GameObject)UnityInterface.FindChild(gameObject, "FancyButton");
        _restartCost = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "RestartButton/cost");
    }

    public override void OnPush(object data)
    {
        MissionVictoryScreen.Data sdata = (MissionVictoryScreen.Data)data;
        _campaign = sdata.campaign;
        _mission = sdata.mission;

        int losses = Campaign.GetLosses(_campaign, _mission);

        bool hasLink = GetYouTubeLink(_campaign, _mission) != null;

        // For example, with a link and 2 losses the button stays hidden, and with 3 losses it
        // shows.
        _videoButton.SetActive(hasLink && losses >= 3);

        _restartCost.SetText(Campaign.GetEnergyCost(_campaign, _mission).ToString());

        ScreenManager.Audio.music.gameplayLoseSting.Play();
    }

    public override void OnPop()
    {
        GameBoard.Instance.Unload(false);
        ScreenManager.Instance.PlayMusic(false);
        ScreenManager.Instance.HUDScreen.StopAmbientSound();
    }

    public override void OnRefresh()
    {
        ScreenManager.Instance.Header.DisablePlayerButton();
    }

    public override bool CanGoBack()
    {
        return true;
    }

    public override void OnBack()
    {
        ScreenManager.Instance.PromptToQuit();
    }

    public void OnButtonRestart()
    {
        // Only "normal" and "hard" are checked for energy; any other campaign value restarts
        // without the check.
        if (_campaign == "normal" || _campaign == "hard")
        {
            if (!CampaignScreen.CheckEnergy(_campaign, _mission))
            {
                return;         // Return to this screen. They'll need to wait for energy or they'll have to go back to campaign.
            }
        }

        // Popping runs OnPop, which unloads the board, before the HUD screen is pushed with the
        // same mission and mode.
        PopScreen();

        JObject data = new JObject()
        {
            { "mission", _mission },
            { "mode", _campaign },
        };

        ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, data);
    }

    public static string GetYouTubeLink(string campaign, string mission)
    {
        // The link depends only on the mission key under MissionsTuning["Missions"]; the campaign
        // argument is not read.
        JObject missionInfo = (JObject)((JObject)BoardLogic.MissionsTuning["Missions"])[mission];
        if (missionInfo["youtube"] != null)
        {
            return (string)missionInfo["youtube"];
        }
        return null;
    }

    /// <summary>
    /// Static so other screens can open the video for any mission; with no link it does nothing,
    /// not even the analytics call.
    /// </summary>
    public static void OnWatchYouTubeVideo(string campaign, string mission)
    {
        string url = GetYouTubeLink(campaign, mission);
        if (url != null)
        {
            Analytics.PressHelp();
            Application.OpenURL(url);
        }
    }
    public void OnWatchYouTube()
    {
        OnWatchYouTubeVideo(_campaign, _mission);
    }
}
