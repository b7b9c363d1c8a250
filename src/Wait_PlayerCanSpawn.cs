using UnityEngine;

// This stage waits for player have enough spawnpoints to move on to the next stage
public class Wait_PlayerCanSpawn : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Player 1 needs at least 2 spawn points, checked only on their turn.
        if( BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1 && BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1) >= 2 )
            _tutorial.Advance();
    }
}
