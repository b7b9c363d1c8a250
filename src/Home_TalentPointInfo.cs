/*
 * Start shows a talent point message anchored to the top-right corner and calls
 * WaitForButtonPress; each Update polls IsButtonPressed, and the first press advances the
 * tutorial.
 */
using UnityEngine;

public class Home_TalentPointInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
		ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-225, -208, "You have earned a Talent Point, let's go invest it.\n\n<color=#808080>[Tap to Continue]</color>", TutorialOverlays.OverlayAnchor.TopRight);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void End()
    {
        base.End();
    }

    public override void Update()
    {
        if( ScreenManager.Instance.TutorialOverlays.IsButtonPressed() )
            _tutorial.Advance();
    }
}
