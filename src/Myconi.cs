/// <summary>
/// Tutorial for mission Forest01 in any campaign, since ShouldStart checks no campaign. It waits
/// for the mission to start on player 1's turn, then for an enemy turn to pass and player 1 to be
/// back, then for dialogue to close, before M6_TapMyconi and M6_MyconiInfo run.
/// </summary>
public class Myconi : Tutorial.ITutorial
{
    public Myconi()
    {
        this.AddStage(new Wait_MissionStart("Forest01")                  , "Myconi_MissionStart_Wait");
        this.AddStage(new Wait_EnemyTurn()                               , "Myconi_Wait_EnemyEnd1");
        this.AddStage(new Wait_DialogueEnd()                             , "Myconi_M6_TapMyconi"); //yes, I'm sending them to the same sequence
        this.AddStage(new M6_TapMyconi(-20, 300)                         , "Myconi_M6_TapMyconi");
        this.AddStage(new M6_MyconiInfo()                                , "Myconi_M6_MyconiInfo");
    }
    
    public override string GetName()
    {
        return "Myconi";
    }
    
    public override bool ShouldStart()
    {
        if( BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest01" )
            return true;
        return false;
    }
}
