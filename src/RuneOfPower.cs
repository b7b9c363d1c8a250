/// <summary>
/// Tutorial for gameplay of mission Swamp03 in the normal campaign: after the dialogue screen is
/// hidden, M20_RuneOfPowerInfo and then M20_AttackRuneInfo run in turn.
/// </summary>
public class RuneOfPower : Tutorial.ITutorial
{
    public RuneOfPower()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M20_WaitDialogueEnd1");
        this.AddStage(new M20_RuneOfPowerInfo()                  , "FTUE_M20_RuneOfPower_Info");
        this.AddStage(new M20_AttackRuneInfo()                   , "FTUE_M20_AttackRune_Info");
    }
    
    public override string GetName()
    {
        return "RuneOfPower";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Swamp03" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
