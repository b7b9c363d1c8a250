/*
 * Takes the selected player-one unit and whitelists its tile and the tile at a constructor-given
 * offset from it. It draws a drag arrow between the two with an attack message. The stage advances
 * once the selected unit, of either side, has no attacks left.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class HUD_TapAttackOffset : ITutorialStage
{
    private int _offsetX;
    private int _offsetY;

    public HUD_TapAttackOffset(int offsetX, int offsetY)
    {
        _offsetX = offsetX;
        _offsetY = offsetY;
    }

    public override void Start()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();

            if (unit != null && unit.GetPlayer() == 1)
            {
                Tutorial.Instance.TileWhitelist.Add(new Tile(unit.GetX(), unit.GetY()));

                // For example, a unit at (3, 4) with offset (1, 0) targets tile (4, 4).
                int x = unit.GetX() + _offsetX;
                int y = unit.GetY() + _offsetY;
                ScreenManager.Instance.TutorialOverlays.ShowDragArrow(unit.GetX(), unit.GetY(), x, y, 0);
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 0, "Drag or Tap the red square to attack");
                Tutorial.Instance.TileWhitelist.Add(new Tile(x, y));
            }
        }
        // Runs even when no unit qualified and nothing was added above.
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
