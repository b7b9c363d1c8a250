/*
 * Guides the player from the Home screen to the player screen with an arrow, label and whitelisted
 * button, and advances once PlayerScreen is the top screen.
 */
using UnityEngine;

public class Home_Tap_Player : Tutorial.ITutorialStage
{
    private bool _showText;

    public Home_Tap_Player(bool showText = true)
    {
        _showText = showText;
    }

    public override void Start()
    {
        // When the player screen is already on top, no arrow is shown, because Update will advance
        // on its first check.
        if( ScreenManager.Instance.PlayerScreen != ScreenManager.Instance.GetTopScreen() )
        {
            GameObject player = ScreenManager.Instance.HomeScreen.GetButton("bg_pieces/player_button");
            if( player != null )
            {
                ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO(player, 0, -50, TutorialOverlays.OverlayAnchor.Top);
                ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow(0, 0, "Tap on the Adventurer", 0, TutorialOverlays.OverlayAnchor.Middle);
                Tutorial.Instance.Whitelist.Add(player);
            }
        }

        // ForceOutfitMode is called in both cases, even when the player screen is already on top.
        ScreenManager.Instance.PlayerScreen.ForceOutfitMode();

    }

    public override void Update()
    {
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.PlayerScreen )
            _tutorial.Advance();
    }
}
