using UnityEngine;

// This stage waits for summoning turn to end, then advances to the next stage
public class Wait_SummoningEnd : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Advances on the first gameplay update that is not a spawning turn.
        if( BoardLogic.Instance.IsInGameplay() && !BoardLogic.Instance.IsSpawningTurn() )
            _tutorial.Advance();
    }
}
