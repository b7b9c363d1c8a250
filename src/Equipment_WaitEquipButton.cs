/*
 * Asks the player to preview the new chest piece by placing a message just above the equipment
 * list. Like the sword prompt, it blacklists the back and header player buttons and advances once
 * the equip button becomes active on the equipment screen.
 */
using UnityEngine;
using TMPro;

public class Equipment_WaitEquipButton : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var list = ScreenManager.Instance.EquipmentScreen.GetButton( "scroll/Viewport" );
        if ( list != null )
        {
            // The padding is half the message height, added to a 10-unit gap. For example, a
            // 121-unit message gives 60.5, which the cast truncates to 60, so y is 70.
            int lp = (int)(ScreenManager.Instance.TutorialOverlays.GetMessageHeight() / 2f); // padding
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtGO( list, y:10 + lp, text:"Preview your new Chest Piece by tapping on it.", anchor:TutorialOverlays.OverlayAnchor.Top);

            Tutorial.Instance.Blacklist.Add( ScreenManager.Instance.EquipmentScreen.GetButton("BackButton") );
            Tutorial.Instance.Blacklist.Add( ScreenManager.Instance.Header.GetPlayerButton() );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.EquipmentScreen )
        {
            var equipButton = ScreenManager.Instance.EquipmentScreen.GetButton("EquipButton");
            if ( equipButton != null && equipButton.activeSelf == true )
            { 
                _tutorial.Advance();
            }
        }
    }
}
