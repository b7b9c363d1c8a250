/// <summary>
/// Starts when the mission victory screen is on top for Mage09, in any campaign; it waits for the
/// campaign map to be clear of unlock popups and dialogue, then triggers unlock_eyemage.
/// </summary>
public class UnlockEyeMage : Tutorial.ITutorial
{
    public UnlockEyeMage()
    {
        this.AddStage(new Wait_Saga()                            , "FTUE_M52_end_Saga_Wait");
        this.AddStage(new TriggerDialogueSequence("unlock_eyemage"),"FTUE_Unlock_EyeMage_Dialogue");
    }
    
    public override string GetName()
    {
        return "UnlockEyeMage";
    }
    
    public override bool ShouldStart()
    {
		return ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.MissionVictoryScreen && ScreenManager.Instance.HUDScreen.GetMission() == "Mage09";
    }
}
