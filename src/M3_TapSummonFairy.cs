/*
 * Optionally shows a message, always points an arrow at a fixed bottom-left offset, and whitelists
 * the spawner's Fairy button. It advances once the board's unit to spawn is "Fairy".
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class M3_TapSummonFairy : ITutorialStage
{
    private bool _showText;

    public M3_TapSummonFairy(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        if (_showText)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(210, 855, "Tap the Fairy to summon her", TutorialOverlays.OverlayAnchor.BottomLeft);
        }
        ScreenManager.Instance.TutorialOverlays.ShowArrow(150, 650, TutorialOverlays.OverlayAnchor.BottomLeft);

        // The null-conditional gives null when the spawner object has no UnitsSpawner component.
        GameObject fairyButton = ScreenManager.Instance.HUDScreen.GetUnitSpawner().GetComponent<UnitsSpawner>()?.GetUnitButton("Fairy");
        Tutorial.Instance.Whitelist.Add(fairyButton);
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetUnitToSpawn() == "Fairy")
        {
            _tutorial.Advance();
        }
    }
}
