/*
 * Shows a drag arrow between two tiles given to the constructor and limits board clicks to those
 * tiles. It advances once the selected player unit has used all its moves.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class FTUE_Drag : ITutorialStage
{
    private int _fromX;
    private int _fromY;
    private int _toX;
    private int _toY;

    public FTUE_Drag(int fromX, int fromY, int toX, int toY)
    {
        _fromX = fromX;
        _fromY = fromY;
        _toX = toX;
        _toY = toY;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(0, 250, "Try it now! Drag & Drop to attack the Bunny.");
        ScreenManager.Instance.TutorialOverlays.ShowDragArrow(_fromX, _fromY, _toX, _toY);

        Tutorial.Instance.TileWhitelist.Add(new Tile(_fromX, _fromY));
        Tutorial.Instance.TileWhitelist.Add(new Tile(_toX, _toY));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        // Selecting an enemy, or a player unit that still has moves left, keeps the stage waiting.
        Unit unit = BoardLogic.Instance.GetSelectedUnit();
        if (unit != null && unit.IsPlayer() && unit.GetMovesLeft() == 0)
        {
            _tutorial.Advance();
        }
    }
}
