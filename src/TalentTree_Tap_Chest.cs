/*
 * Asks the player to tap the chest talent node. It places an arrow at fixed coordinates with the
 * caption offset 20 units, whitelists the node, and advances once the skill tree's tooltip is
 * active on the skill tree screen.
 */
using UnityEngine;

public class TalentTree_Tap_Chest : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var chest = ScreenManager.Instance.SkillTreeScreen.GetButton("chest");
        if ( chest != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrow( 0,725f );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( y:-20, text:"Tap Chest Talent Node" );

            Tutorial.Instance.Whitelist.Add( chest );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.SkillTreeScreen && ScreenManager.Instance.SkillTreeScreen.GetButton("tooltip").activeInHierarchy == true )
        {
            _tutorial.Advance();
        }
    }
}
