/*
 * Shows an OK message box warning that the game is lost when the Adventurer's Health reaches 0. It
 * advances once the popup closes during gameplay.
 */
using static Tutorial;

public class M1_DefeatWarning : ITutorialStage
{
    public override void Start()
    {
        ScreenManager.Instance.MsgBoxOk("Beware!", "Attacks take away Health.\n\nIf the Adventurer's Health reaches 0<sprite name=\"health\">, you lose!");
    }

    public override void Update()
    {
        if (BoardLogic.Instance.IsInGameplay() && !ScreenManager.Instance.PopupScreen.IsVisible())
        {
            _tutorial.Advance();
        }
    }
}
