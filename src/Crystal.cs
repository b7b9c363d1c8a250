/// <summary>
/// Tutorial that may start only during gameplay of mission Forest03 in the normal campaign;
/// Wait_MissionStart holds until that mission is on player 1's turn with no AI spawn pending or
/// dialogue visible, then M7_CrystalInfo runs.
/// </summary>
public class Crystal : Tutorial.ITutorial
{
    public Crystal()
    {
        this.AddStage(new Wait_MissionStart("Forest03")                  , "Crystal_M7_MissionStart_Wait");
        this.AddStage(new M7_CrystalInfo()                               , "Crystal_M7_CrystalInfo");
    }

    public override string GetName()
    {
        return "Crystal";
    }

    public override bool ShouldStart()
    {
        if( BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest03" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal" )
            return true;
        return false;
    }
}
