/*
 * Shows a middle-anchored message to defeat the Bunnies, hides the HUD buttons and waits for a
 * tap. It advances once that tap registers while gameplay is running.
 */
using static Tutorial;

public class M2_DefeatBunnies : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 75, "Defeat the Bunnies\n\n" +
            		"<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);

        ScreenManager.Instance.HUDScreen.DisplayButtons(false);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
        {
            _tutorial.Advance();
        }
    }
}
