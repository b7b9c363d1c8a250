using UnityEngine;

// This stage simply pushes the Home Screen, saving the state of the current one
public class Resume_Home : Tutorial.ITutorialStage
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
        // Advances on its first update; the push happens in Resume.
        _tutorial.Advance();
    }
}
