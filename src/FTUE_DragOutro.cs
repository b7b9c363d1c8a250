/*
 * Shows a middle-anchored message that both tapping and dragging now work. It advances once the
 * overlay registers the tap it is waiting for.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;

public class FTUE_DragOutro : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 250, "Now you can TAP\nor DRAG & DROP.\n\n" +
        		"<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
        {
            _tutorial.Advance();
        }
    }
}
