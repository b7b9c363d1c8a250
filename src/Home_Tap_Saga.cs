/*
 * Points an arrow at the campaign button's banner on the Home screen, labels it and whitelists the
 * campaign button, then advances once CampaignScreen is the top screen.
 */
using UnityEngine;

public class Home_Tap_Saga : Tutorial.ITutorialStage
{
    private bool _showText;

    public Home_Tap_Saga(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        GameObject saga = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/campaign_button");
        GameObject banner = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/campaign_button/BannerSmall");
        // Both objects must be found: if either is null, no overlay or whitelist entry is added,
        // and the stage still waits for the campaign screen.
        if( saga != null && banner != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(banner, 0, 30, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Resume your journey", 0, TutorialOverlays.OverlayAnchor.Middle);
            Tutorial.Instance.Whitelist.Add(saga);
        }
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen )
            _tutorial.Advance();
    }
}
