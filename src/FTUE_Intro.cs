/*
 * Points an arrow and a welcome message at the top of the screen, and advances once the board is
 * in gameplay with no dialogue showing. Resume rebuilds the screens in order: home, then campaign,
 * then the HUD in normal mode for mission FTUE01.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;

public class FTUE_Intro : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrow(0, 500, TutorialOverlays.OverlayAnchor.Top);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 500, "Welcome Back", TutorialOverlays.OverlayAnchor.Top);
    }

    public override void Resume()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.HomeScreen);
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen);
        ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, new JObject()
        {
            {"mode", "normal"},
            {"mission", "FTUE01"}
        });
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && !ScreenManager.Instance.DialogueScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
