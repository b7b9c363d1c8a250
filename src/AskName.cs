/*
 * Opens the name-entry screen when the team document has no name, and blocks the player and home
 * buttons. The stage advances once the team document holds a non-empty name.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;

public class AskName : ITutorialStage
{
    public override void Start()
    {
        if (Utils.JSONGet(BoardLogic.TeamDoc, "name", "") == "")
        {
            ScreenManager.Instance.EnterName.Show();
        }

        // Don't allow access to main screens
        Tutorial.Instance.Blacklist.Add(ScreenManager.Instance.Header.GetPlayerButton());
        Tutorial.Instance.Blacklist.Add(ScreenManager.Instance.CampaignScreen.GetButton("HomeButton"));
    }

    public override void Update()
    {
        if (Utils.JSONGet(BoardLogic.TeamDoc, "name", "") != "")
        {
            _tutorial.Advance();
        }
    }
}
