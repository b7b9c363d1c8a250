/*
 * Guides the player from the unit screen back to the home screen. Start points an arrow at the
 * unit screen's home button, labels it and adds it to the tutorial whitelist. Update advances once
 * the home screen is the top screen.
 */
using UnityEngine;
using TMPro;

public class CreatureTent_Tap_Home : Tutorial.ITutorialStage
{
    bool _showText;

    public CreatureTent_Tap_Home( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var homeButton = ScreenManager.Instance.UnitScreen.GetButton( "HomeButton" );
        // If the lookup returns null, nothing is shown or whitelisted, and the stage advances only
        // if the home screen reaches the top some other way.
        if ( homeButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( homeButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Tap on Home button" );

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
