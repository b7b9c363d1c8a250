/*
 * Points an arrow at the passive button's banner on the Home screen, labels it and whitelists the
 * passive button, then advances once PassiveIncomeScreen is on top.
 */
using UnityEngine;

public class Home_Tap_Passive : Tutorial.ITutorialStage
{
    private bool _showText;

    public Home_Tap_Passive(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        GameObject passive = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/passive_button");
        GameObject banner = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/passive_button/BannerSmall");
        // If either the button or its banner is missing, no arrow, label or whitelist entry is
        // made, yet Update still advances on the target screen.
        if( passive != null && banner != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(banner, 0, 30, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(-20, 0, "Go to the Fishing Hole", 0, TutorialOverlays.OverlayAnchor.TopLeft);
            Tutorial.Instance.Whitelist.Add(passive);
        }
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.PassiveIncomeScreen )
            _tutorial.Advance();
    }
}
