using UnityEngine;

/// <summary>
/// Asks the player to tap the sword talent node. The arrow is placed at fixed coordinates, and only
/// the node itself is whitelisted.
/// </summary>
public class TalentTree_Tap_1Hand : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var oneHand = ScreenManager.Instance.SkillTreeScreen.GetButton("1-hand");
        // The node lookup gates the prompt, but the arrow uses fixed coordinates rather than the
        // node's position.
        if ( oneHand != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrow( 0f,450f );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"Tap Sword Talent Node" );

            Tutorial.Instance.Whitelist.Add( oneHand );
        }
    }
    public override void Update()
    {
        // A visible tooltip on the skill tree screen is the cue that a node was selected.
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.SkillTreeScreen && ScreenManager.Instance.SkillTreeScreen.GetButton("tooltip").activeInHierarchy == true )
        {
            _tutorial.Advance();
        }
    }
}
