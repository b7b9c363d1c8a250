/*
 * Finds the player's unit at start, points an arrow at its tile with an offset message, hides the
 * HUD buttons and whitelists only that tile. It advances once gameplay is running and a
 * player-owned unit is selected.
 */
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class FTUE_TapPlayer : ITutorialStage
{
    private int _tileX;
    private int _tileY;

    /// <summary>
    /// The arguments are the message's offset from the arrow; the arrow follows the unit's live position.
    /// </summary>
    public FTUE_TapPlayer (int tileX, int tileY)
    {
        _tileX = tileX;
        _tileY = tileY;
    }

    public override void Start()
    {
        Unit player = BoardLogic.Instance.GetPlayerUnit();
        // With no player unit, no arrow, message or tile is added, but board clicks are still
        // whitelisted below.
        if (player != null)
        {
            // The whitelisted tile is the unit's position, read once here when the stage starts.
            int x = player.GetX();
            int y = player.GetY();
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(x, y);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(_tileX, _tileY, "Tap on the Adventurer");
            ScreenManager.Instance.HUDScreen.DisplayButtons(false);
            Tutorial.Instance.TileWhitelist.Add(new Tile(x, y));
        }
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay())
        {
            Unit unit = BoardLogic.Instance.GetSelectedUnit();
            if (unit != null && unit.IsPlayer())
            {
                _tutorial.Advance();
            }
        }
    }
}
