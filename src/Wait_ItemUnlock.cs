/*
 * Shows nothing itself and advances once the item-unlock screen reports that it is visible.
 */
using UnityEngine;

public class Wait_ItemUnlock : Tutorial.ITutorialStage
{
    public override void Start()
    {
    }
    public override void Update()
    {
        if ( ScreenManager.Instance.ItemUnlock.IsVisible() )
        {
            _tutorial.Advance();
        }
    }
}
