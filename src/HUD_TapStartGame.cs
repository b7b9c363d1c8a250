/*
 * Optionally shows a top-right message, then points an arrow offset from the end-turn button and
 * whitelists that button. It advances once gameplay is running and the board is no longer in its
 * spawning turn.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class HUD_TapStartGame : ITutorialStage
{
    private bool _showText;

    public HUD_TapStartGame(bool showText = true)
    {
        this._showText = showText;
    }

    public override void Start()
    {
        if (_showText)
        {
            // Passing false to the constructor keeps the arrow and the whitelist and skips only
            // this message.
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-208, -471, "Tap the Begin Encounter button", TutorialOverlays.OverlayAnchor.TopRight);
        }

        GameObject endTurnButton = ScreenManager.Instance.HUDScreen.GetButton("EndTurnButton");
        if (endTurnButton != null)
        {
            RectTransform rt = endTurnButton.GetComponent<RectTransform>();
            if (rt != null)
            {
                // Half the width is subtracted from x and the full height added to y. An 80 by 40
                // button at (-100, 50) gives (-140, 90).
                int x = (int) rt.anchoredPosition.x - ((int) rt.sizeDelta.x / 2) ;
                int y = (int) rt.anchoredPosition.y + (int) rt.sizeDelta.y;
                ScreenManager.Instance.TutorialOverlays.ShowArrow(x, y, TutorialOverlays.OverlayAnchor.TopRight);
            }
            Tutorial.Instance.Whitelist.Add(endTurnButton);
        }
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() &&
            !BoardLogic.Instance.IsSpawningTurn())
        {
            _tutorial.Advance();
        }
    }
}
