/*
 * Points at the chest slot on the player screen's paperdoll, captions it with a top-right anchor
 * and whitelists it. The stage advances when the equipment screen becomes the top screen, which is
 * where tapping the slot leads.
 */
using UnityEngine;

public class Player_Tap_Chest : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var chest = ScreenManager.Instance.PlayerScreen.GetButton("paperdoll/chest");
        if (chest != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(chest);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( 10f,0.0f,"Your New Talent has unlocked the Chest Slot, tap it", anchor: TutorialOverlays.OverlayAnchor.TopRight );

            Tutorial.Instance.Whitelist.Add( chest );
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
