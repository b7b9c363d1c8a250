/*
 * Shows a middle-anchored message about drag and drop and clears the board selection. It advances
 * once the overlay registers the tap it was told to wait for.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;

public class FTUE_DragIntro : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 250, "You can DRAG & DROP to move or attack.\n\n" +
        		"<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
        // Passing null clears whatever unit is selected.
        BoardLogic.Instance.SelectUnit(null, false);
    }

    public override void Update()
    {
        if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
        {
            _tutorial.Advance();
        }
    }
}
