/// <summary>
/// Tutorial for gameplay of mission Forest06 in the normal campaign: Wait_DialogueEnd holds until
/// the dialogue screen is hidden, then M11_FastTileInfo runs, so the info does not sit on top of
/// open dialogue.
/// </summary>
public class FastTiles : Tutorial.ITutorial
{
    public FastTiles()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M11_WaitDialogueEnd1");
        this.AddStage(new M11_FastTileInfo()                     , "FTUE_M11_FastTile_Info");
    }
    
    public override string GetName()
    {
        return "FastTiles";
    }
    
    public override bool ShouldStart()
    {
        if( BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest06" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal" )
            return true;
        return false;
    }
}
