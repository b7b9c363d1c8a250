/*
 * Points an arrow and a message at one child of the item-unlock screen and waits for a tap. It
 * advances once the overlay registers that tap.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class ItemUnlock_Info : ITutorialStage
{
    public override void Start()
    {
        // GetChild(3) is zero-based, so this is the fourth child, and reordering that screen's
        // children moves the arrow.
        Transform playerIcon = ScreenManager.Instance.ItemUnlock.transform.GetChild(3);
        if (playerIcon != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(playerIcon.gameObject);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "You've acquired a new item, find it in the Adventurer Screen.\n<color=#808080>[Tap to Continue]");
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
