/*
 * Steers the player to open the Fairy's unit card. Start places an arrow and a message at fixed
 * screen offsets, then whitelists the Fairy button through Lock. Update calls Lock again before
 * checking the top screen, and advances once the unit screen is on top and shows the Fairy.
 */
using UnityEngine;

public class CreatureTent_Tap_Unit : Tutorial.ITutorialStage
{
    string _unitId;
    /// <summary>
    /// Holds the button Lock last whitelisted, so it can be removed when the unit list returns a
    /// different object.
    /// </summary>
    GameObject _button; // unitListScreen button version

    public CreatureTent_Tap_Unit()
    {
        _unitId = "Fairy";
    }

    public override void Start()
    {
        ScreenManager.Instance.TutorialOverlays.ShowArrow( 150f, -400f, TutorialOverlays.OverlayAnchor.TopLeft );
        ScreenManager.Instance.TutorialOverlays.ShowTutorialMessage( text:"Tap on the Fairy's Card", y:-550f, anchor: TutorialOverlays.OverlayAnchor.Top );

        Lock();
    }

    /// <summary>
    /// Keeps the whitelist matched to the list's current Fairy button. If the list hands back a new
    /// object, the old one is removed and the new one added. An unchanged button leaves the
    /// whitelist untouched, so repeated calls from Update do not add it again.
    /// </summary>
    void Lock()
    {
        var unitButton = ScreenManager.Instance.UnitListScreen.GetUnitButton("Fairy");
        if ( unitButton != _button )
        {
            if ( _button != null )
            {
                Tutorial.Instance.Whitelist.Remove( _button );
            }
            Tutorial.Instance.Whitelist.Add( unitButton );
            _button = unitButton;
        }
    }

    public override void Update()
    {
        Lock();

        // Both checks are needed: the unit screen on top could be showing a creature other than
        // the Fairy.
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.UnitScreen )
        {
            var unitScreen = ScreenManager.Instance.UnitScreen.GetComponent<UnitScreen>();
            if ( unitScreen != null &&  unitScreen.GetUnitType() == _unitId )
            {
                _tutorial.Advance();
            }
        }
    }
}
