using UnityEngine;

// This stage waits until the player has a talent point to spend
public class Wait_TalentPointAvailable : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Advances once the skillpoint count is above zero.
        if( Inventory.Get("skillpoint") > 0 )
            _tutorial.Advance();
    }
}
