/*
 * Points at the player screen's skill tree button, with a left-anchored caption, and whitelists
 * the button. The stage advances once the skill tree screen becomes the top screen.
 */
using UnityEngine;

public class Player_Tap_TalentTree : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var skillTreeButton = ScreenManager.Instance.PlayerScreen.GetButton("SkillTreeButton");
        if( skillTreeButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(skillTreeButton);
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"Tap Talent Tree Button", anchor: TutorialOverlays.OverlayAnchor.Left );

            Tutorial.Instance.Whitelist.Add( skillTreeButton );
        }
    }

    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.SkillTreeScreen )
        {
            _tutorial.Advance();
        }
    }
}
