/*
 * Points at the player screen's home button with a caption urging the player to try the new gear,
 * and whitelists the button. The stage advances once the home screen is on top.
 */
using UnityEngine;

public class Player_Tap_Home_NewEquipment : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var homeButton = ScreenManager.Instance.PlayerScreen.GetButton("HomeButton");
        if ( homeButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( homeButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text: "Let's try out your new equipment.", anchor: TutorialOverlays.OverlayAnchor.TopRight );

            Tutorial.Instance.Whitelist.Add( homeButton );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen )
            _tutorial.Advance();
    }
}
