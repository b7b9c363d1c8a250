using UnityEngine;

// This stage simply pushes the Campaign Screen, saving the state of the current one
public class Resume_Campaign : Tutorial.ITutorialStage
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
        // Home goes below so leaving the campaign screen lands on Home.
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen);
    }

    public override void Update()
    {
        _tutorial.Advance();
    }
}
