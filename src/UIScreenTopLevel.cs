/// <summary>
/// A screen base for root screens: going back is never allowed, and the back action asks the player
/// to quit instead.
/// </summary>
public abstract class UIScreenTopLevel : UIScreen
{
    public override bool CanGoBack()
    {
        return false;
    }

    public override void OnBack()
    {
        ScreenManager.Instance.PromptToQuit();
    }
}
