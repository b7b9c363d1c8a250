/*
 * Empty stage: it never advances the tutorial itself.
 */
using UnityEngine;

public class Stage_Template : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void End()
    {
    }

    public override void Update()
    {
    }
}
