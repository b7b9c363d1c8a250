/*
 * Points an arrow and a message at one tile given to the constructor and limits board clicks to
 * it. It advances during gameplay once the player unit has no moves left.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class HUD_TapMove : ITutorialStage
{
    private float _x;
    private float _y;
    private int _tileX;
    private int _tileY;

    public HUD_TapMove(int tileX, int tileY)
    {
        _tileX = tileX;
        _tileY = tileY;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(_tileX, _tileY);
        // The tile coordinates are also passed as the message's offset from the arrow.
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(_tileX, _tileY, "Tap the blue square to move");

        Tutorial.Instance.TileWhitelist.Add(new Tile(_tileX, _tileY));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetPlayerUnit().GetMovesLeft() == 0)
        {
            _tutorial.Advance();
        }
    }
}
