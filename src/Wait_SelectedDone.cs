using UnityEngine;

// This stage waits for selected to be done with their battle stage
public class Wait_SelectedDone : Tutorial.ITutorialStage
{
    public override void Start()
    {
        // Nothing to be done, actually
    }

    public override void Update()
    {
        // The selected unit is only read during gameplay.
        if( BoardLogic.Instance.IsInGameplay() )
        {
		    Unit unit = BoardLogic.Instance.GetSelectedUnit();
            // With nothing selected this advances at once as well.
            if( unit == null || unit.GetIsDone() )
                _tutorial.Advance();
        }
    }
}
