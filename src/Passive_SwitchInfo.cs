/*
 * Points at the start button of the fishing panel that is showing it and explains switching
 * resources, with a tap-to-continue message. Update advances once the overlay reports the awaited
 * press.
 */
using UnityEngine;

public class Passive_SwitchInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var talentButton = ScreenManager.Instance.PassiveIncomeScreen.GetButton("TalentPanel/StartButton");
        var coinButton = ScreenManager.Instance.PassiveIncomeScreen.GetButton("CoinsPanel/StartButton");

        if ( talentButton != null && coinButton != null )
        {
            var switchButton = talentButton;
            // The coin start button is chosen when it is active in the hierarchy. Otherwise the
            // talent start button gets the arrow.
            if ( coinButton.activeInHierarchy == true )
                switchButton = coinButton;

            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( switchButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-25, text:"Press here to switch what you're fishing for at anytime by.\n<color=#808080>[Tap to Continue]" );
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
