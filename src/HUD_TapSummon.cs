/*
 * Optionally shows a bottom-left message, then points an arrow above the summon button and
 * whitelists it. It advances during gameplay once the HUD reports the spawn menu open.
 */
using System.Collections.Generic;
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class HUD_TapSummon : ITutorialStage
{
    private bool _showText;

    public HUD_TapSummon(bool showText = true)
    {
        this._showText = showText;
    }

    public override void Start()
    {
        // When showText is false, only the arrow and the button whitelist remain.
        if (_showText)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(210, 475, "Tap the Summon Button to open the Creature List.", TutorialOverlays.OverlayAnchor.BottomLeft);
        }

        GameObject spawnMenu = ScreenManager.Instance.HUDScreen.GetButton("UnitsSpawner/SpawnButton");
        if (spawnMenu != null)
        {
            RectTransform rt = spawnMenu.GetComponent<RectTransform>();
            // Without a RectTransform no arrow is shown, but the button is still whitelisted.
            if (rt != null)
            {
                // The width is cast before halving, so odd widths round down. A 100 by 80 button
                // puts the arrow at (75, 105) from the bottom-left anchor.
                int x = (int) rt.rect.width / 2 + 25;
                int y = (int) rt.rect.height + 25;
                ScreenManager.Instance.TutorialOverlays.ShowArrow(x, y, TutorialOverlays.OverlayAnchor.BottomLeft);
            }
            Tutorial.Instance.Whitelist.Add(spawnMenu);
        }
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() &&
            ScreenManager.Instance.HUDScreen.IsSpawnMenuOpen())
        {
            _tutorial.Advance();
        }
    }
}
