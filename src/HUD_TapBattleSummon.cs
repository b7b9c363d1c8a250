/*
 * Shows a bottom-left message about having enough Embers, points an arrow above the summon button
 * and whitelists that button. It advances once the HUD reports the spawn menu open during
 * gameplay.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class HUD_TapBattleSummon : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(210, 475, "You've got enough Embers to summon another creature.", TutorialOverlays.OverlayAnchor.BottomLeft);

        GameObject spawnMenu = ScreenManager.Instance.HUDScreen.GetButton("UnitsSpawner/SpawnButton");
        if (spawnMenu != null)
        {
            RectTransform rt = spawnMenu.GetComponent<RectTransform>();
            if (rt != null)
            {
                // The width is cast before halving, so an odd width rounds down. A 100 by 80
                // button gives an arrow offset of (75, 105) from the bottom-left anchor.
                int x = (int) rt.rect.width / 2 + 25;
                int y = (int) rt.rect.height + 25;
                ScreenManager.Instance.TutorialOverlays.ShowArrow(x, y, TutorialOverlays.OverlayAnchor.BottomLeft);
            }
        }
        Tutorial.Instance.Whitelist.Add(spawnMenu);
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
