/*
 * Optionally shows a message at a given position, then points a numbered arrow at every empty
 * spawn tile and whitelists it. It uses the start spawn tiles during the spawning turn and the
 * unit spawn tiles otherwise. It advances once player one's spawn points fall below their initial
 * value.
 */
using System.Collections.Generic;
using static Tutorial;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class M3_TapSummonSquare : ITutorialStage
{
    private float _x;
    private float _y;
    private bool _showText;

    public M3_TapSummonSquare(float x, float y, bool showText = true)
    {
        _x = x;
        _y = y;
        _showText = showText;
    }

    public override void Start()
    {
        if (_showText)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage(_x, _y, "Summoning a Fairy costs 2 Embers <sprite name=\"ember\">. Tap an empty Summon Square.");
        }

        List<Tile> tiles;
        if (BoardLogic.Instance.IsSpawningTurn())
        {
            tiles = BoardLogic.Instance.GetStartSpawnTiles();
        }
        else
        {
            tiles = BoardLogic.Instance.GetUnitSpawnTiles();
        }

        // j counts only empty tiles, so with four tiles and the second one occupied, the arrows
        // are 0, 1 and 2.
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
        // Any drop below the initial amount advances the stage, so a single summon is enough.
        if (BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1) < BoardLogic.Instance.GetInitialSpawnPoints(BoardLogic.TeamColor.PLAYER1))
        {
            _tutorial.Advance();
        }
    }
}
