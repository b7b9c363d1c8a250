/*
 * Points 10 units below the button in the skill tree tooltip, asks the player to spend a talent
 * point on the sword node, and whitelists that button. Update advances once the tooltip is no
 * longer active in the hierarchy.
 */
using UnityEngine;

public class TalentTree_Unlock1Hand : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var buyButton = ScreenManager.Instance.SkillTreeScreen.GetButton("tooltip/movable/panel/button");
        if ( buyButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( buyButton, y: -10 );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"Tap to unlock the Sword Talent Node using 1 Talent Point." );

            Tutorial.Instance.Whitelist.Add( buyButton );
        }
    }
    public override void Update()
    {
        var tooltip = ScreenManager.Instance.SkillTreeScreen.GetButton("tooltip");
        // The tooltip closing is the cue that the unlock went through.
        if ( tooltip.activeInHierarchy == false )
        {
            _tutorial.Advance();
        }
    }
}
