/*
 * Points at the buy button of the crates screen's item stone, captions it and whitelists it. The
 * stage advances when the stone-break screen becomes the top screen, which follows the purchase.
 */
using UnityEngine;

public class Market_BuyItemStone : Tutorial.ITutorialStage
{
    public override void Start()
    {
        var buyButton = ScreenManager.Instance.CratesScreen.GetButton("items/BuyButton");
        if ( buyButton != null )
        {
            ScreenManager.Instance.TutorialOverlays.ShowArrowAtGO( buyButton );
            ScreenManager.Instance.TutorialOverlays.ShowTutorialMessageAtArrow( text:"Let's purchase this Stone to find a new item." );

            Tutorial.Instance.Whitelist.Add( buyButton );
        }
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.StoneBreakScreen )
        {
            _tutorial.Advance();
        }
    }
}
