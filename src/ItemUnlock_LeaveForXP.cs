/*
 * Points an arrow and a message at one child of the item-unlock screen and whitelists that child.
 * It advances as soon as the item-unlock screen is no longer visible.
 */
using static Tutorial;
using UnityEngine;

public class ItemUnlock_LeaveForXP : ITutorialStage
{
    public override void Start()
    {
        // GetChild(2) is zero-based, so this is the third child of the screen.
        Transform playerIcon = ScreenManager.Instance.ItemUnlock.transform.GetChild(2);
        if (playerIcon != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(playerIcon.gameObject);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "You need to acquire another Talent Point <sprite name=\"skill\">. Continue your Journey to gain more XP");
            Tutorial.Instance.Whitelist.Add(playerIcon.gameObject);
        }
    }

    public override void Update()
    {
        // Any way of hiding the screen advances the stage, not only a tap on the whitelisted
        // child.
        if (!ScreenManager.Instance.ItemUnlock.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
