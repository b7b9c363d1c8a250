/*
 * Start shows a gold message anchored to the top-right corner and calls WaitForButtonPress; each
 * Update then polls IsButtonPressed, and the first press advances the tutorial to its next stage.
 */
using UnityEngine;

public class Home_GoldInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-490, -219, "You have earned a good amount of Gold, let's go invest it.\n\n<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.TopRight);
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
