/*
 * Three stages around the early fights. M3_TapFairy points at each player-1 Fairy that is not done
 * on a start spawn tile, whitelists only those tiles, and advances once such a Fairy is selected.
 * M3_DefeatMission shows a tap-to-continue message and clears the selection when it ends.
 * UnlockGolem calls Commands.MeetGolem and advances on its first Update.
 */
using System.Collections.Generic;
using UnityEngine;
using Tile = UnityEngine.Vector2Int;

public class M3_TapFairy : Tutorial.ITutorialStage
{
    /// <summary>
    /// Screen offset for the message, supplied by whoever constructs the stage.
    /// </summary>
    float _x;
    float _y;

    public M3_TapFairy(float x, float y)
    {
        _x = x;
        _y = y;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(_x, _y, "Tap on a Fairy to select her.", TutorialOverlays.OverlayAnchor.Middle);

        List<Tile> startSpawnTiles = BoardLogic.Instance.GetStartSpawnTiles();
        int arrowIndex = 0;
        // Arrow indices count up only for matching units; if the second of three spawn tiles holds
        // the only ready Fairy, it gets arrow 0.
        for (int i = 0; i < startSpawnTiles.Count; ++i)
        {
            int x = startSpawnTiles[i].x;
            int y = startSpawnTiles[i].y;
            Unit unit = BoardLogic.Instance.GetUnitAtTile(x, y);
            if (unit != null && unit.GetPlayer() == 1 && !unit.GetIsDone() &&
                unit.GetUnitType() == "Fairy")
            {
                ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(x, y, arrowIndex++);
                Tutorial.Instance.TileWhitelist.Add(new Tile(x, y));
            }
        }

        // Called after the loop even when no tile matched.
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit selectedUnit = BoardLogic.Instance.GetSelectedUnit();
            // The owner is not checked here, unlike in Start.
            if (selectedUnit != null && selectedUnit.GetUnitType() == "Fairy" && !selectedUnit.GetIsDone())
            {
                _tutorial.Advance();
            }
        }
    }
}

public class M3_DefeatMission : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0f, 0f, "Now, defeat all enemies!\n\n<color=#808080>[Tap to Continue]", TutorialOverlays.OverlayAnchor.Middle);
        ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
    }

    public override void End()
    {
        BoardLogic.Instance.SelectUnit(null, false);
        base.End();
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

public class UnlockGolem : Tutorial.ITutorialStage
{
    public override void Start()
    {
        Commands.MeetGolem();
    }

    public override void Update()
    {
        // Advances unconditionally, so this stage lasts only until its first Update.
        _tutorial.Advance();
    }
}
