/*
 * Guides the player from the crates screen back home. Start points an arrow at the home button,
 * places a right-anchored caption and whitelists the button. Update advances once the home screen
 * is on top.
 */
using UnityEngine;
using TMPro;

public class Market_Tap_Home : Tutorial.ITutorialStage
{
    bool _showText;

    public Market_Tap_Home( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var homeButton = ScreenManager.Instance.CratesScreen.GetButton( "HomeButton" );
        // If the lookup returns null, nothing is shown or whitelisted.
        if ( homeButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( homeButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Tap on Home button", anchor: TutorialOverlays.OverlayAnchor.Right );

            Tutorial.Instance.Whitelist.Add( homeButton );
        }
    }

    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen )
        {
            _tutorial.Advance();
        }
    }
}
