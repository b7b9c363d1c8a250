/*
 * Points an arrow at the market button's banner on the Home screen, labels it and whitelists the
 * market button, then advances as soon as the crates screen is on top.
 */
using UnityEngine;

public class Home_Tap_Market : Tutorial.ITutorialStage
{
    private bool _showText;

    public Home_Tap_Market(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        GameObject market = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/market_button");
        GameObject banner = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/market_button/BannerSmall");
        // If either lookup returns null, nothing is shown or whitelisted, but Update still
        // advances once the crates screen is reached.
        if( market != null && banner != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(banner, 0, 30, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(-20, 0, "Go to the Stones Market", 0, TutorialOverlays.OverlayAnchor.TopLeft);
            Tutorial.Instance.Whitelist.Add(market);
        }
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CratesScreen )
            _tutorial.Advance();
    }
}
