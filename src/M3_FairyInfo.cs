/*
 * Shows an OK message box about the Fairy's attack and movement ranges. It advances once the popup
 * has closed while gameplay is running.
 */
using static Tutorial;

public class M3_FairyInfo : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.MsgBoxOk("Fairy Basics", "The Fairy is a mid-ranged creature, with an Attack Range of 2 <sprite name=\"range\">.\n\nThis " +
            "combined with her Movement Range of 2 <sprite name=\"moves\"> gives her many options.");
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && !ScreenManager.Instance.PopupScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
