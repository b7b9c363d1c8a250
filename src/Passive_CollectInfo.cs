/*
 * Points at the collect button of whichever fishing panel is running and explains collecting, with
 * a tap-to-continue message. Update advances once the overlay reports the awaited press.
 */
using UnityEngine;

public class Passive_CollectInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var talentCollect = ScreenManager.Instance.PassiveIncomeScreen.GetButton("TalentPanel/CollectButton");
        var coinCollect = ScreenManager.Instance.PassiveIncomeScreen.GetButton("CoinsPanel/CollectButton");

        // Both lookups must succeed, even though only one of the two buttons gets the arrow.
        if ( talentCollect != null && coinCollect != null )
        {
            var collectButton = talentCollect;
            // The coin panel's button wins when it is active in the hierarchy. Otherwise the
            // talent button is used, whether or not that one is active.
            if ( coinCollect.activeInHierarchy == true )
                collectButton = coinCollect;

            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( collectButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-25, text:"Press here to collect whatever your fishing line has caught.\n<color=#808080>[Tap to Continue]" );
            ScreenManager.Instance.TutorialOverlays.WaitForButtonPress();
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.TutorialOverlays.IsButtonPressed() )
        {
            _tutorial.Advance();
        }
    }
}
