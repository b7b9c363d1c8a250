/*
 * Points an arrow at one tile given to the constructor, optionally with an attack message, and
 * limits board clicks to that tile. It advances during gameplay once the player unit has no
 * attacks left.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class HUD_TapPlayerAttack : ITutorialStage
{
    private int _tileX;
    private int _tileY;
    private bool _showText;

    public HUD_TapPlayerAttack(int tileX,int tileY, bool showText = true)
    {
        _tileX = tileX;
        _tileY = tileY;
        _showText = showText;
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(_tileX, _tileY);

        // Passing false keeps the arrow and the tile restriction and only drops the message.
        if (_showText)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Tap the red square to attack");
        }

        Tutorial.Instance.TileWhitelist.Add(new Tile(_tileX, _tileY));
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetPlayerUnit().GetAttacksLeft() == 0)
        {
            _tutorial.Advance();
        }
    }
}
