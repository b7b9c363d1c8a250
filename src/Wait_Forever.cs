using UnityEngine;

// This stage waits forever.
public class Wait_Forever : Tutorial.ITutorialStage
{
    /// <summary>
    /// Update never calls Advance, so a sequence stops at this stage.
    /// </summary>
    public override void Start()
    {
    }

    public override void Update()
    {
    }
}
