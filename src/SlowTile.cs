/// <summary>
/// Tutorial for gameplay of mission Forest13 in the normal campaign; M15_SlowTileInfo runs after
/// Wait_DialogueEnd sees the dialogue screen hidden.
/// </summary>
public class SlowTile : Tutorial.ITutorial
{
    public SlowTile()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M15_WaitDialogueEnd1");
        this.AddStage(new M15_SlowTileInfo()                     , "FTUE_M15_SlowTile_Info");
    }
    
    public override string GetName()
    {
        return "SlowTile";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest13" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
