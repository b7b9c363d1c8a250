/*
 * Points an arrow 50 units below the crates screen's item stone entry and places a tap-to-continue
 * explanation a further 25 units down from the arrow. Update advances once the overlay reports the
 * awaited press.
 */
using UnityEngine;

public class Market_ItemStoneInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var itemStone = ScreenManager.Instance.CratesScreen.GetButton("items");
        if ( itemStone != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( itemStone, y:-50 );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-25, text:"Armament Stones contain equipable weapons & outfits\n<color=#808080>[Tap to Continue]");
            ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.TutorialOverlays.IsButtonPressed() )
        {
            _tutorial.Advance();
        }
    }
}
