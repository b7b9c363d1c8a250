/// <summary>
/// Tutorial for gameplay of mission Swamp04 in the normal campaign: Wait_DialogueEnd holds until
/// the dialogue screen is hidden, and only then does M18_DefendInfo run.
/// </summary>
public class DefendM18 : Tutorial.ITutorial
{
    public DefendM18()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M18_WaitDialogueEnd1");
        this.AddStage(new M18_DefendInfo()                       , "FTUE_M18_SlowTile_Info");
    }
    
    public override string GetName()
    {
        return "DefendM18";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Swamp04" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
