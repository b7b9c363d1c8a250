/*
 * On the player screen, points an arrow at its HomeButton, labels it and whitelists it, then
 * advances once HomeScreen is on top.
 */
using UnityEngine;

public class Player_Tap_Home : Tutorial.ITutorialStage
{
    private bool _showText;

    public Player_Tap_Home(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        GameObject home = ScreenManager.Instance.PlayerScreen.GetButton("HomeButton");
        // If HomeButton is not found, nothing is shown or whitelisted, but the stage still
        // advances when Home is reached.
        if( home != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(home, 0, 0, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Tap on Home button", 0, TutorialOverlays.OverlayAnchor.TopRight);
            Tutorial.Instance.Whitelist.Add(home);
        }
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen )
            _tutorial.Advance();
    }
}
