/// <summary>
/// Tutorial for gameplay of mission Forest08 in the normal campaign: Wait_DialogueEnd holds until
/// the dialogue screen is hidden, so M24_DamageTileInfo comes after the mission's dialogue has
/// closed.
/// </summary>
public class DamageTile : Tutorial.ITutorial
{
    public DamageTile()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M24_WaitDialogueEnd1");
        this.AddStage(new M24_DamageTileInfo()                   , "FTUE_M24_DamageTile_Info");
    }
    
    public override string GetName()
    {
        return "DamageTile";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest08" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
