/*
 * Shows an OK message box explaining that flyers ignore tile effects. It advances once the popup
 * closes during gameplay.
 */
using static Tutorial;

public class M3_FlyerInfo : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.MsgBoxOk("Flyer Basics", "The Fairy can fly.\n\nSee the rocks she flew over? Flyers ignore both positive and negative effects of tiles.");
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && !ScreenManager.Instance.PopupScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
