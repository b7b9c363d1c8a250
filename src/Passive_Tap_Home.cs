/*
 * Guides the player from the passive income screen back home. Start points an arrow at the home
 * button with a right-anchored caption but adds nothing to the whitelist. Update advances once the
 * home screen is on top.
 */
using UnityEngine;
using TMPro;

public class Passive_Tap_Home : Tutorial.ITutorialStage
{
    bool _showText;

    public Passive_Tap_Home( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var homeButton = ScreenManager.Instance.PassiveIncomeScreen.GetButton( "HomeButton" );
        if ( homeButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( homeButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Tap on Home button", anchor: TutorialOverlays.OverlayAnchor.Right );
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
