/*
 * Optionally shows a message, then points a numbered arrow at each empty start spawn tile and
 * whitelists it. It advances during gameplay once player one's spawn points drop below 2.
 */
using System.Collections.Generic;
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class M3_TapSummonSquare2 : ITutorialStage
{
    private float _x;
    private float _y;
    private bool _showText;

    public M3_TapSummonSquare2(float x, float y, bool showText = true)
    {
        _x = x;
        _y = y;
        _showText = showText;
    }

    public override void Start()
    {
        if (_showText)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(_x, _y, "You have 2 Embers <sprite name=\"ember\"> left. Summon another Fairy.");
        }

        // Only the start spawn tiles are used here, whatever turn it is.
        List<Tile> tiles = BoardLogic.Instance.GetStartSpawnTiles();
        // j counts empty tiles only, so five tiles with the first two filled give arrows 0, 1 and
        // 2.
        int j = 0;
        for (int i = 0; i < tiles.Count; i++)
        {
            int x = tiles[i].x;
            int y = tiles[i].y;
            if (BoardLogic.Instance.GetUnitAtTile(x, y) == null)
            {
                ScreenManager.Instance.TutorialOverlays.ShowArrowAtTile(x, y, j);
                Tutorial.Instance.TileWhitelist.Add(new Tile(x, y));
                j++;
            }
        }
        Tutorial.Instance.WhitelistClicksOnBoard();
    }

    public override void Update()
    {
        // The threshold is a fixed 2, matching the message, so with 2 points left any further
        // spend advances the stage.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1) < 2)
        {
            _tutorial.Advance();
        }
    }
}
