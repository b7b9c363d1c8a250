using UnityEngine;

// This stage waits for enemy turn
public class Wait_EnemyTurn : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Nothing to be done, actually
    }

    public override void Update()
    {
        // Player 1 is treated as the enemy turn here, the same index Wait_MissionStart waits on.
        if( BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1 )
            _tutorial.Advance();
    }
}
