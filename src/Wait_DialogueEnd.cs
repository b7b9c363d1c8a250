using UnityEngine;

// This stage waits for dialogue end
public class Wait_DialogueEnd : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Advances at once if no dialogue is showing when the stage starts.
        if( !ScreenManager.Instance.DialogueScreen.IsVisible() )
            _tutorial.Advance();
    }
}
