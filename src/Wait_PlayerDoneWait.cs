using UnityEngine;

// This stage waits for player to be done with their battestage
public class Wait_PlayerDoneWait : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Nothing to be done, actually
    }

    public override void Update()
    {
        // Needs gameplay to be running before the player unit is read.
        if( BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetPlayerUnit().GetIsDone() )
            _tutorial.Advance();
    }
}
