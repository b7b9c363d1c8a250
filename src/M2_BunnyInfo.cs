/*
 * Points an arrow at the unit-detail button with a message above it, hides the HUD buttons and
 * waits for a tap. It advances once gameplay is running and the tap is registered.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class M2_BunnyInfo : ITutorialStage
{
    public override void Start()
    {
        // Both positions fall back to 500 when the button or its RectTransform is missing.
        int y = 500;
        float altY = 500;

        GameObject unitDetailButton = ScreenManager.Instance.HUDScreen.GetButton("UnitDetail");
        if (unitDetailButton != null)
        {
            RectTransform rt = unitDetailButton.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Move arrow to top of button since the area above can't be clicked
                y = (int) rt.anchoredPosition.y + (int) rt.sizeDelta.y / 2;
                // The message y adds the full height plus the arrow's height. A button at y 100
                // that is 60 tall puts the arrow at 130 and the message at 160 plus the arrow
                // height.
                altY = rt.anchoredPosition.y + rt.sizeDelta.y + ScreenManager.Instance.TutorialOverlays.GetArrowHeight();
            }
        }


        ScreenManager.Instance.TutorialOverlays.ShowArrow(0, y, TutorialOverlays.OverlayAnchor.Bottom);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, altY, "Here you can view a creature's stats\n\n" +
            		"<color=#808080>[Tap to continue]", TutorialOverlays.OverlayAnchor.Bottom);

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
