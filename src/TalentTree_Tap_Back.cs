/*
 * Leads the player out of the skill tree. When the skill tree is the top screen, Start points an
 * arrow at its back button, places a caption above the arrow and whitelists the button. Update
 * accepts either the player screen or the home screen on top as the end of the stage.
 */
using UnityEngine;
using TMPro;

public class TalentTree_Tap_Back : Tutorial.ITutorialStage
{
    bool _showText;

    public TalentTree_Tap_Back( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var topScreen = ScreenManager.Instance.GetTopScreen();

        // If another screen is on top when the stage starts, nothing is shown or whitelisted.
        // Update still advances once the player or home screen is on top.
        if ( topScreen == ScreenManager.Instance.SkillTreeScreen )
        {
            var backButton = ScreenManager.Instance.SkillTreeScreen.GetButton( "BackButton" );
            if ( backButton != null )
            {
                ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( backButton );
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtGO( backButton,
                    y: ScreenManager.Instance.TutorialOverlays.GetMessageOverArrowOffset(),
                    text: "Tap Back Button" ,
                    anchor: TutorialOverlays.OverlayAnchor.TopRight );

                Tutorial.Instance.Whitelist.Add( backButton );
            }
        }
    }

    public override void Update()
    {
        var topScreen = ScreenManager.Instance.GetTopScreen();

        // Both destinations are accepted, so the stage ends whichever screen the back button leads
        // to.
        if ( topScreen == ScreenManager.Instance.PlayerScreen ||
            topScreen == ScreenManager.Instance.HomeScreen )
        {
            _tutorial.Advance();
        }
    }
}
