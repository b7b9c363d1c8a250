using UnityEngine;

// This stage waits until passive is unlocked
public class Wait_PassiveUnlocked : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Checked every update, so this advances as soon as passive income unlocks.
        if( Passive.IsUnlocked() )
            _tutorial.Advance();
    }
}
