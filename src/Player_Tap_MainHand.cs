/*
 * Points at the main-hand slot on the player screen's paperdoll, with a middle-anchored caption,
 * and whitelists the slot. The stage advances once the equipment screen becomes the top screen
 * after the player taps the slot.
 */
using UnityEngine;

public class Player_Tap_MainHand : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var mainHand = ScreenManager.Instance.PlayerScreen.GetButton("paperdoll/hand1");
        if (mainHand != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(mainHand);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Your New Talent has unlocked the Main Hand Slot, tap it", anchor: TutorialOverlays.OverlayAnchor.Middle );

            Tutorial.Instance.Whitelist.Add( mainHand );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.EquipmentScreen )
        {
            _tutorial.Advance();
        }
    }
}
