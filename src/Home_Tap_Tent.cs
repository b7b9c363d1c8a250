/*
 * Points an arrow at the units button itself rather than at a banner, labels it and whitelists it,
 * then advances when UnitListScreen is on top.
 */
using UnityEngine;

public class Home_Tap_Tent : Tutorial.ITutorialStage
{
    private bool _showText;

    public Home_Tap_Tent(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        GameObject tent = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/units_button");
        // A null lookup skips the overlay, but the stage still waits for the unit list screen.
        if( tent != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(tent, 0, -30, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Visit the Creatures Tent", 0, TutorialOverlays.OverlayAnchor.Middle);
            Tutorial.Instance.Whitelist.Add(tent);
        }
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.UnitListScreen )
            _tutorial.Advance();
    }
}
