/// <summary>
/// A screen base where going back is always allowed and the back action pops this screen.
/// </summary>
public abstract class UIScreenWithBack : UIScreen
{
    public override bool CanGoBack()
    {
        return true;
    }

    public override void OnBack()
    {
        ScreenManager.Instance.Pop(this);
    }
}
