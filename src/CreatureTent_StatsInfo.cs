/*
 * Points an arrow at the damage entry in the unit screen's stats group, anchored at the top-right,
 * and captions it as the creature's stats. Start sets up the wait for a press on the overlay, and
 * Update advances once the overlay reports that press.
 */
using UnityEngine;

public class CreatureTent_StatsInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var damageButton = ScreenManager.Instance.UnitScreen.GetButton("StatsGroup/Damage");

        ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( damageButton, anchor: TutorialOverlays.OverlayAnchor.TopRight );
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"You can find this creature's stats here\n\n<color=#808080>[Tap to continue]" );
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
