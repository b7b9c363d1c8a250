/// <summary>
/// Starts on the victory screen for normal-campaign Forest06; it waits for a clear campaign map and
/// passes a Resume_Home stage before the unlock_treant dialogue sequence.
/// </summary>
public class UnlockTreant : Tutorial.ITutorial
{
    public UnlockTreant()
    {
        this.AddStage(new Wait_Saga()                            , "FTUE_M11_end_Saga_Wait");
        // Resume_Home advances on its first Update; its Resume pushes the Home screen when the
        // tutorial is resumed.
        this.AddStage(new Resume_Home()                          , "Resume_M11_end"       , "ftue_m11_end");
        this.AddStage(new TriggerDialogueSequence("unlock_treant"), "FTUE_Unlock_Treant_Dialogue");
    }
    
    public override string GetName()
    {
        return "UnlockTreant";
    }
    
    public override bool ShouldStart()
    {
        return ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.MissionVictoryScreen && 
            ScreenManager.Instance.HUDScreen.GetMission() == "Forest06" && 
            ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
