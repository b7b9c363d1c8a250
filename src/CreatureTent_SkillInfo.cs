/*
 * Points an arrow at the skill entry in the unit screen's stats group and shows a tap-to-continue
 * message beside it. Start sets up the wait for a press on the overlay, and Update advances the
 * tutorial once the overlay reports that press.
 */
using UnityEngine;

public class CreatureTent_SkillInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var skillButton = ScreenManager.Instance.UnitScreen.GetButton("StatsGroup/Skill");

        ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( skillButton );
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"You can also view Skill info here\n\n<color=#808080>[Tap to continue]" );
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.TutorialOverlays.IsButtonPressed() )
        {
            _tutorial.Advance();
        }
    }
}
