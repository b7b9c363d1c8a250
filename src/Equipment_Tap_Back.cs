/*
 * Leads the player off the equipment screen. Start points an arrow at the back button, adds an
 * optional caption and whitelists the button. Update advances once the player screen is on top.
 */
using UnityEngine;
using TMPro;

public class Equipment_Tap_Back : Tutorial.ITutorialStage
{
    /// <summary>
    /// Set by the constructor. When false, only the arrow is shown, without the caption.
    /// </summary>
    bool _showText;

    public Equipment_Tap_Back( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var backButton = ScreenManager.Instance.EquipmentScreen.GetButton( "BackButton" );
        if ( backButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( backButton );
            
            if ( _showText )
            {
                // The overlays supply the vertical offset so the caption sits above the arrow on
                // the same button, with a top-right anchor.
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtGO( backButton,
                    y: ScreenManager.Instance.TutorialOverlays.GetMessageOverArrowOffset(),
                    text: "Tap Back Button" ,
                    anchor: TutorialOverlays.OverlayAnchor.TopRight );
            }

            Tutorial.Instance.Whitelist.Add( backButton );
        }
    }

    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.PlayerScreen )
        {
            _tutorial.Advance();
        }
    }
}
