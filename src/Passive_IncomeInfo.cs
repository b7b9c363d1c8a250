/*
 * Opens an OK message box explaining passive fishing income in gold or talent points. The stage
 * advances once the popup screen reports that it is not visible.
 */
using UnityEngine;

public class Passive_IncomeInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.MsgBoxOk("Fishing", "With your newly acquired fishing pole, you are able to passively collect either Gold or Talent Points slowly over time, depending on how you choose to setup your fishing line.", null );
    }
    public override void Update()
    {
        if ( !ScreenManager.Instance.PopupScreen.IsVisible() )
        {
            _tutorial.Advance();
        }
    }
}
