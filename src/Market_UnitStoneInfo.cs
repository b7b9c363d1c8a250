/*
 * Points an arrow 50 units below the crates screen's unit stone entry and explains ally stones in
 * a tap-to-continue message offset 25 units from the arrow. Update advances once the overlay
 * reports the awaited press.
 */
using UnityEngine;

public class Market_UnitStoneInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var unitStone = ScreenManager.Instance.CratesScreen.GetButton("units");
        if ( unitStone != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( unitStone, y:-50 );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-25, text:"Ally Stones contain creatures that will\nSoul Bind with you\n<color=#808080>[Tap to Continue]" );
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
