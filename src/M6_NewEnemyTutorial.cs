/*
 * Two stages introducing an enemy creature. M6_TapMyconi puts an arrow on each Myconi not owned by
 * player 1, whitelists those tiles, and advances when any non-player-1 unit is selected.
 * M6_MyconiInfo then points at the UnitDetail button and waits for a tap.
 */
using System.Collections.Generic;
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

public class M6_TapMyconi : Tutorial.ITutorialStage
{
    float _x;
    float _y;

    /// <summary>
    /// Screen offset for the message, set by the caller.
    /// </summary>
    public M6_TapMyconi(float x, float y)
    {
        _x = x;
        _y = y;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(_x, _y,
            "Myconi is a new creature, tap on one to inspect", TutorialOverlays.OverlayAnchor.Middle);

        // Arrows and whitelist entries are only added during player 1's turn.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            List<Unit> units = BoardLogic.Instance.GetUnits();
            int arrowIndex = 0;
            for (int i = 0; i < units.Count; ++i)
            {
                Unit unit = units[i];
                if (unit.GetPlayer() != 1 && unit.GetUnitType() == "Myconi")
                {
                    ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(unit.GetX(), unit.GetY(), arrowIndex++);
                    Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));
                }
            }
        }

        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            // Checks ownership only, not the unit type.
            if (selectedUnit != null && selectedUnit.GetPlayer() != 1)
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M6_MyconiInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        GameObject go = ScreenManager.Instance.HUDScreen.GetButton("UnitDetail");
        // If the UnitDetail button is not found, no arrow, message or button wait is set up.
        if (go != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(go, 0f, 0f, TutorialOverlays.OverlayAnchor.Top);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0f, 0f, 
                "See here what Myconi can do.\n\n<color=#808080>[Tap to Continue]", 0, TutorialOverlays.OverlayAnchor.Middle);
            ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
        }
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
