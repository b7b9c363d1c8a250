/*
 * Shows a fixed attack message. For a selected player-one unit, it whitelists the unit's tile and
 * every tile in its attack list that holds a unit of another side, drawing a numbered drag arrow
 * to each. It advances once the selected unit has no attacks left.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class HUD_TapSelectedAttack : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 520, "DRAG & DROP or TAP to attack a Bunny");

        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();

            if (unit != null && unit.GetPlayer() == 1)
            {
                Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));

                // Highlight all attack tiles that has an enemy unit
                int j = 0;
                for (int i = 0; i < unit.AttackTiles.Count; i++)
                {
                    Tile t = new Tile(unit.AttackTiles[i].x, unit.AttackTiles[i].y);
                    Unit u = BoardLogic.Instance.GetUnitAtTile(t.x, t.y);
                    // Empty tiles and tiles holding friendly units are skipped. For example, three
                    // attack tiles with enemies on the first and third give arrows 0 and 1.
                    if (u != null && u.GetPlayer() != unit.GetPlayer())
                    {
                        ScreenManager.Instance.TutorialOverlays.ShowDragArrow(unit.GetX(), unit.GetY(), t.x, t.y, j);
                        Tutorial.Instance.TileWhitelist.Add(new Tile(t.x, t.y));
                        j++;
                    }
                }
            }
        }
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();

            if (unit != null && unit.GetAttacksLeft() == 0)
            {
                _tutorial.Advance();
            }
        }
    }
}
