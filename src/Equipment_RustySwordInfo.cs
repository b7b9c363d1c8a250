/*
 * Explains the equipment screen's info panel with a tap-to-continue message placed below it, using
 * a y offset of -50 and a bottom anchor. Update advances once the overlay reports the awaited
 * press.
 */
using UnityEngine;
using TMPro;

public class Equipment_RustySwordInfo : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var info = ScreenManager.Instance.EquipmentScreen.GetButton( "Info" );
        // If the Info lookup returns null, Start shows no message and sets up no wait.
        if (info != null)
        {
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtGO( info, y:-50, text:"This Panel describes how the previewed item affects your Character.\n<color=#808080>[Tap to Continue]", anchor: TutorialOverlays.OverlayAnchor.Bottom );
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
