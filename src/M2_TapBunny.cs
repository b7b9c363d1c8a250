/*
 * Shows a message at a position given to the constructor. If it is player one's turn in gameplay,
 * it points a numbered arrow at each unit not owned by player one and whitelists that unit's tile.
 * It hides the HUD buttons and advances once such a unit is selected.
 */
using System.Collections.Generic;
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class M2_TapBunny : ITutorialStage
{
    private float _x;
    private float _y;

    public M2_TapBunny(float x, float y)
    {
        _x = x;
        _y = y;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(_x, _y, "Bunny is a new creature, tap on one to inspect");

        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1)
        {
            List<Unit> units = BoardLogic.Instance.GetUnits();
            // j numbers only the arrows drawn, so indices run 0, 1, 2 over enemy units even when
            // player-one units sit between them in the list.
            int j = 0;
            for (int i = 0; i < units.Count; i++)
            {
                Unit unit = units[i];
                if (unit.GetPlayer() != 1)
                {
                    ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(unit.GetX(), unit.GetY(), j);
                    Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));
                    j++;
                }
            }
        }
        // These two calls run even outside player one's turn, when no tiles were added.
        ScreenManager.Instance.HUDScreen.DisplayButtons(false);
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();
            if (unit != null && unit.GetPlayer() != 1)
            {
                _tutorial.Advance();
            }
        }
    }
}
