/*
 * Asks the player to start fishing for one resource. Start puts an arrow on each panel's start
 * button, using arrow slot 1 for the coin button so both arrows show at once, and whitelists both
 * buttons. Update ends the stage when either panel's collect button becomes active in the
 * hierarchy, whichever resource was picked.
 */
using UnityEngine;

public class Passive_TapIncome : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var talentButton = ScreenManager.Instance.PassiveIncomeScreen.GetButton("TalentPanel/StartButton");
        var coinButton = ScreenManager.Instance.PassiveIncomeScreen.GetButton("CoinsPanel/StartButton");

        if ( talentButton != null && coinButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( talentButton );
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( coinButton, arrowIndex:1 );
            // The x position is 10 plus half the message width, with a left anchor. For example, a
            // 301-wide message gives 150.5, which truncates to 150, so x is 160.
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage( x:10 + (int)(ScreenManager.Instance.TutorialOverlays.GetMessageWidth()/2f), text:"Choose which resource you want to start collecting", anchor:TutorialOverlays.OverlayAnchor.Left );

            Tutorial.Instance.Whitelist.Add( talentButton );
            Tutorial.Instance.Whitelist.Add( coinButton );
        }
    }
    public override void Update()
    {
        var talentCollect = ScreenManager.Instance.PassiveIncomeScreen.GetButton("TalentPanel/CollectButton");
        var coinCollect = ScreenManager.Instance.PassiveIncomeScreen.GetButton("CoinsPanel/CollectButton");

        if ( talentCollect.activeInHierarchy == true || coinCollect.activeInHierarchy == true )
        {
            _tutorial.Advance();
        }
    }
}
