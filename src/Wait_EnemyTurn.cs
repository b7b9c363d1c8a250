using UnityEngine;

// This stage waits for enemy turn
public class Wait_EnemyTurn : Tutorial.ITutorialStage
{
    private bool _enemyTurnSeen;

    public override void Start()
    {
        // Started on player 1's turn, the stage first waits for the enemy's turn to begin.
        _enemyTurnSeen = BoardLogic.Instance.GetCurrentPlayer() == 2;
    }

    public override void Update()
    {
        // Advances once player 1's turn is back after the enemy's (player 2's) turn.
        if( BoardLogic.Instance.GetCurrentPlayer() == 2 )
            _enemyTurnSeen = true;
        else if( _enemyTurnSeen && BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1 )
            _tutorial.Advance();
    }
}
