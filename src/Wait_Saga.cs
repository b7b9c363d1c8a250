using UnityEngine;

// This stage waits until the player is on the SAGA map
public class Wait_Saga : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Resume()
    {
        // The tutorial might get interrupted by some dialogue, or the level victory screen
        // that might take the player to the Home screen. As soon as the tutorial is resumed
        // we re-push the campaign screen to resume it.
        // Note that as soon as we advance in this stage the tutorial wil resume, since the campaign
        // screen should already be visible
        ScreenManager.Instance.Push(ScreenManager.Instance.HomeScreen);
        // Home is pushed first so the campaign screen sits on top of it.
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen);
    }

    public override void Update()
    {
        // Any unlock or dialogue overlay on the campaign screen holds the stage back.
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen &&
            !ScreenManager.Instance.UnitUnlock.IsVisible() &&
            !ScreenManager.Instance.ItemUnlock.IsVisible() &&
            !ScreenManager.Instance.DialogueScreen.IsVisible() )
            _tutorial.Advance();
    }
}
