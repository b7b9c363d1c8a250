/*
 * Prompts the player to equip the previewed item. Start points an arrow at the equipment screen's
 * equip button, adds an optional caption and whitelists the button.
 */
using UnityEngine;

public class Equipment_Tap_Equip : Tutorial.ITutorialStage
{
    /// <summary>
    /// When this flag is false, the arrow is shown without the caption.
    /// </summary>
    bool _showText;

    public Equipment_Tap_Equip( bool showText = true )
    {
        _showText = showText;
    }

    public override void Start()
    {
        var equipButton = ScreenManager.Instance.EquipmentScreen.GetButton( "EquipButton" );
        if ( equipButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( equipButton );
            
            if ( _showText )
            {
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Tap to Equip" );
            }

            Tutorial.Instance.Whitelist.Add( equipButton );
        }
    }
    public override void Update()
    {
        // Advancing depends on the player screen being on top, not on detecting the press itself.
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.PlayerScreen )
        {
            _tutorial.Advance();
        }
    }
}
