/*
 * Points an arrow at one tile given to the constructor, with a message anchored to the arrow, and
 * limits board clicks to that tile. It advances as soon as any unit is selected.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class FTUE_M1_End : ITutorialStage
{
    private float _x;
    private float _y;
    private int _tileX;
    private int _tileY;

    public FTUE_M1_End(int tileX, int tileY)
    {
        _tileX = tileX;
        _tileY = tileY;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(_tileX, _tileY);
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Defeat the wolf with another attack from the Adventurer");

        Tutorial.Instance.TileWhitelist.Add(new Tile(_tileX, _tileY));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        // Any selection counts, so the stage does not check whether an attack was made.
        if (BoardLogic.Instance.GetSelectedUnit() != null)
        {
            _tutorial.Advance();
        }
    }
}
