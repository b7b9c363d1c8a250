/*
 * Stages that wait for a player-1 unit to gain a BleedModifier, have the player tap it, then point
 * at the unit-detail area. The static FindBleeding search is shared. M5_WaitForBleed advances once
 * it returns a unit, and M5_TapBleeding calls it again in Start to locate that unit. Start
 * therefore needs it to be player 1's turn during gameplay with the unit still bleeding; a null
 * result would throw at GetX.
 */
using System.Collections.Generic;
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

public class M5_WaitForBleed : Tutorial.ITutorialStage
{
    public override void Start()
    {

    }

    public override void End()
    {
        BoardLogic.Instance.SelectUnit(null, false);
        base.End();
    }

    public static Unit FindBleeding()
    {
        // Returns null outside gameplay or on another player's turn; otherwise it returns the
        // first player-1 unit, in GetUnits order, that carries a BleedModifier.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            List<Unit> units = BoardLogic.Instance.GetUnits();
            for (int i = 0; i < units.Count; ++i)
            {
                Unit unit = units[i];
                if (unit.GetPlayer() == 1 && unit.HasModifier(typeof(BleedModifier)))
                {
                    return unit;
                }
            }
        }
        return null;
    }

    public override void Update()
    {
        Unit victim = FindBleeding();
        if (victim != null)
        {
            _tutorial.Advance();
        }
    }
}

public class M5_TapBleeding : Tutorial.ITutorialStage
{
    public override void Start()
    {
        Unit unit = M5_WaitForBleed.FindBleeding();
        string msg = "That's bleeding! Bleeding causes extra damage every turn. Tap on your ally.";
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(unit.GetX(), unit.GetY(), 0);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f, msg, 0, TutorialOverlays.OverlayAnchor.Middle);
        Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();
            // Any selected unit with a BleedModifier advances, whatever its owner.
            if (unit != null && unit.HasModifier(typeof(BleedModifier)))
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M5_BleedInfo: Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Fallback height used when the UnitDetail button or its RectTransform is missing;
        // otherwise the button's anchored y is truncated to int, e.g. 612.7 becomes 612.
        int arrowYrel = 500;
        GameObject go = ScreenManager.Instance.HUDScreen.GetButton("UnitDetail");
        if (go != null)
        {
            RectTransform rt = go.GetComponent<RectTransform>();
            if (rt != null)
            {
                arrowYrel = (int)rt.anchoredPosition.y;
            }
        }
        ScreenManager.Instance.TutorialOverlays.ShowArrow(0f, arrowYrel, TutorialOverlays.OverlayAnchor.Bottom);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f,
            "Any positive or negative effects, and their durations, will appear here.\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            if (ScreenManager.Instance.TutorialOverlays.IsButtonPressed())
            {
                _tutorial.Advance();
            }
        }
    }
}
