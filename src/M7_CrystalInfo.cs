/*
 * A single tap-to-continue stage about the enemy's Ley Crystal: Start shows a Middle-anchored
 * message and arms WaitForButtonPress, and Update advances only once a press is seen during
 * gameplay.
 */
using UnityEngine;

public class M7_CrystalInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f,
            "The Corrupt Ley Crystal they're guarding can spawn more creatures.\n<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
            {
                _tutorial.Advance();
            }
        }
    }
}
