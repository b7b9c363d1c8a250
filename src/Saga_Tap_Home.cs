using UnityEngine;

public class Saga_Tap_Home : Tutorial.ITutorialStage
{
    private bool _showText;

    public Saga_Tap_Home(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        // If Home is already on top, no arrow is shown and Update advances at once.
        if( ScreenManager.Instance.HomeScreen != ScreenManager.Instance.GetTopScreen() )
        {
            GameObject home = ScreenManager.Instance.GetTopScreen().GetButton("HomeButton");
            if( home != null )
            {
                ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(home, 0, 0, TutorialOverlays.OverlayAnchor.Top);
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Tap on Home button", 0, TutorialOverlays.OverlayAnchor.Right);
                // Only the whitelisted Home button is added here for the player to press.
                Tutorial.Instance.Whitelist.Add(home);
            }
        }
    }

    public override void Resume()
    {
        // The tutorial might get interrupted by some dialogue, or the level victory screen
        // that might take the player to the Home screen. As soon as the tutorial is resumed
        // we re-push the campaign screen to resume it.
        // Note that as soon as we advance in this stage the tutorial wil resume, since the campaign
        // screen should already be visible
        ScreenManager.Instance.Push(ScreenManager.Instance.HomeScreen);
        // Campaign is pushed on top of Home so the arrow's Home button target is the one leading
        // to Home.
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen);
    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen )
            _tutorial.Advance();
    }
}
