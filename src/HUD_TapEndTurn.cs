/*
 * Shows a top-right message, blocks the pause button, and points an arrow offset from the end-turn
 * button, which it whitelists. It advances once gameplay reaches player two's turn.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class HUD_TapEndTurn : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(-208, -471, "Tap the End Turn button", TutorialOverlays.OverlayAnchor.TopRight);

        Tutorial.Instance.Blacklist.Add(ScreenManager.Instance.HUDScreen.GetButton("PauseButton"));

        GameObject endTurnButton = ScreenManager.Instance.HUDScreen.GetButton("EndTurnButton");
        if (endTurnButton != null)
        {
            RectTransform rt = endTurnButton.GetComponent<RectTransform>();
            if (rt != null)
            {
                // x subtracts half the width and y adds the full height. A button at (-100, 50)
                // sized 80 by 40 gives (-140, 90).
                int x = (int) rt.anchoredPosition.x - ((int) rt.sizeDelta.x / 2) ;
                int y = (int) rt.anchoredPosition.y + (int) rt.sizeDelta.y;
                ScreenManager.Instance.TutorialOverlays.ShowArrow(x, y, TutorialOverlays.OverlayAnchor.TopRight);
            }
            Tutorial.Instance.Whitelist.Add(endTurnButton);
        }
    }

    public override void Update()
    {
        // The start of player two's turn is the only sign checked that the turn was ended.
        if (BoardLogic.Instance.IsInGameplay() &&
            BoardLogic.Instance.GetCurrentPlayer() == 2)
        {
            _tutorial.Advance();
        }
    }
}
