using UnityEngine;

// This stage waits until the player is on the SAGA map or the Home Screen
public class Wait_Saga_Or_Home : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }

    public override void Update()
    {
        // Home is enough by itself; the campaign screen also needs no overlays showing.
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen || (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen &&
            !ScreenManager.Instance.UnitUnlock.IsVisible() &&
            !ScreenManager.Instance.ItemUnlock.IsVisible() &&
            !ScreenManager.Instance.DialogueScreen.IsVisible()))
            _tutorial.Advance();
    }
}
