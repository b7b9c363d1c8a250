/*
 * Points an arrow at one child of the crates screen, with a message at an x offset of -20 from the
 * arrow. It waits for a tap and advances once the overlay registers it.
 */
using static Tutorial;
using UnityEngine;

public class Market_LeaveScreen : ITutorialStage
{
    public override void Start()
    {
        // GetChild(3) is zero-based, so this is the fourth child, and the arrow depends on the
        // crates screen keeping that child order.
        Transform marketItem = ScreenManager.Instance.CratesScreen.transform.GetChild(3);
        if (marketItem != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(marketItem.gameObject);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(-20, 0, "You've acquired a new piece of equipment." +
            		"It's been added to your inventory.\n<color=#808080>[Tap to Continue]");
            ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
        }
    }

    public override void Update()
    {
        if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
        {
            _tutorial.Advance();
        }
    }
}
