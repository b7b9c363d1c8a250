/*
 * Finds the campaign button for a given mission in normal mode, whitelists it, and unlocks the
 * campaign buttons and header. It then points an arrow at the button, with an optional message
 * above it. Their heights come from the campaign Player's height, or from fixed amounts when that
 * rect is missing. Resume pushes the home screen and then the campaign screen, and the stage
 * advances once gameplay begins.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Saga_TapEncounter : ITutorialStage
{
    private float _x;
    private float _y;
    private string _mission;
    private bool _showText;

    public Saga_TapEncounter(string mission, bool showText = true)
    {
        _mission = mission;
        _showText = showText;
    }

    public override void Start()
    {
        GameObject button = ScreenManager.Instance.CampaignScreen.GetButtonForMission("normal", _mission);
        if (button != null)
        {
            Tutorial.Instance.Whitelist.Add(button);

            UnlockCampaignButtons();
            UnlockHeader();

            RectTransform rt = button.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Get the Player sizeDelta y rect
                RectTransform playerRect = ScreenManager.Instance.CampaignScreen.Player.GetComponent<RectTransform>();

                // The arrow sits 10 right of the button's x, and the message sits 20 right.
                int x = (int) rt.anchoredPosition.x + 10;
                int y = (int) rt.anchoredPosition.y;

                // Default altText offsets
                float altX = rt.anchoredPosition.x + 20;
                float altY = rt.anchoredPosition.y;

                if (playerRect != null)
                {
                    // A 300-tall Player rect raises the arrow y by 230 and the message y by 445
                    // above the button's y.
                    y += (int) playerRect.sizeDelta.y - 70;

                    altY += playerRect.sizeDelta.y + 145;
                }
                else
                {
                    // Without the Player rect, the fixed offsets are 200 for the arrow and 320 for
                    // the message.
                    y += 200;
                    altY += 320;
                }
                ScreenManager.Instance.TutorialOverlays.ShowArrow(x, y, TutorialOverlays.OverlayAnchor.Bottom);

                if (_showText)
                {
                    ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(altX, altY, "Tap here to go to the next encounter", TutorialOverlays.OverlayAnchor.Bottom);
                }
            }
        }
    }

    public override void Resume()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.HomeScreen, null);
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen, null);
    }

    public override void Update()
    {
        // Any entry into gameplay advances the stage, without checking that the loaded mission is
        // the one given here.
        if (BoardLogic.Instance.IsInGameplay())
        {
            _tutorial.Advance();
        }
    }
}
