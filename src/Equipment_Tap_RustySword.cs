/*
 * Prompts the player to pick the sword in the equipment list. While the prompt is up, it
 * blacklists the back button and the header's player button. The stage advances once the equipment
 * screen is on top with its equip button active.
 */
using UnityEngine;

public class Equipment_Tap_RustySword : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var list = ScreenManager.Instance.EquipmentScreen.GetButton( "scroll/Viewport" );
        var content = ScreenManager.Instance.EquipmentScreen.GetButton( "scroll/Viewport/Content" );

        // Both list lookups must succeed before anything is shown or blacklisted. The arrow itself
        // sits at fixed screen coordinates rather than on a list entry.
        if ( list != null && content != null )
        {
            var it = content.transform.GetChild(2);

            ScreenManager.Instance.TutorialOverlays.ShowArrow( 320f, 900f, TutorialOverlays.OverlayAnchor.BottomLeft );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"Tap on the Sword to preview it." );

            Tutorial.Instance.Blacklist.Add( ScreenManager.Instance.EquipmentScreen.GetButton("BackButton") );
            Tutorial.Instance.Blacklist.Add( ScreenManager.Instance.Header.GetPlayerButton() );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.EquipmentScreen )
        {
            var equipButton = ScreenManager.Instance.EquipmentScreen.GetButton("EquipButton");
            // An active equip button is the cue that an item is being previewed. A null button
            // keeps the stage waiting.
            if ( equipButton != null && equipButton.activeSelf == true )
            { 
                _tutorial.Advance();
            }
        }
    }
}
