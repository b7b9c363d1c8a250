/*
 * Opens an OK message box describing the stones market. The stage advances once the popup screen
 * reports that it is no longer visible.
 */
using UnityEngine;

public class Market_StonesInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.MsgBoxOk("Stones Market", "This is the Stones Market.\nStones can be shattered with Ember Magic to release what's contained within. \n\nMore stones will become available as you progress further on your Journey.", null );
    }
    public override void Update()
    {
        if ( !ScreenManager.Instance.PopupScreen.IsVisible() )
        {
            _tutorial.Advance();
        }
    }
}
