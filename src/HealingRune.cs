/// <summary>
/// Tutorial for gameplay of mission Mage07 in the normal campaign; M45_HealingRuneInfo runs only
/// after Wait_DialogueEnd sees the dialogue screen hidden.
/// </summary>
public class HealingRune : Tutorial.ITutorial
{
    public HealingRune()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M45_WaitDialogueEnd1");
        this.AddStage(new M45_HealingRuneInfo()                  , "FTUE_M45_HealingTile_Info");
    }
    
    public override string GetName()
    {
        return "HealingRune";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Mage07" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
