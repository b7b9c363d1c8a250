using UnityEngine;

// This stage waits until the player is on the Home Screen
public class Wait_Home : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Resume()
    {
        // The tutorial might get interrupted by some dialogue,
        // as soon as the tutorial is resumed we re-done the stuff
        // we didn't get to do (just in case)
        ScreenManager.Instance.Push(ScreenManager.Instance.HomeScreen);
    }

    public override void Update()
    {
        // If home is visible and we are not showing a dialogue, we can advance
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen && !ScreenManager.Instance.DialogueScreen.IsVisible() )
            _tutorial.Advance();
    }
}
