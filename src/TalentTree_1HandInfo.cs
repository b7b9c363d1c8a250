/*
 * Points an arrow 20 units below the skill tree's movable tooltip and explains it in a
 * tap-to-continue message offset 10 units further. Update advances once the overlay reports the
 * awaited press.
 */
using UnityEngine;

public class TalentTree_1HandInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var tooltip = ScreenManager.Instance.SkillTreeScreen.GetButton("tooltip/movable");
        if ( tooltip != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( tooltip , y:-20 );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-10, text:"This shows the details of the selected talent\n<color=#808080>[Tap to Continue]" );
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
