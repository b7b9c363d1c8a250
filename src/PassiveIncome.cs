/// <summary>
/// Starts when Passive.IsUnlocked() is true and the Home screen is on top. It triggers the
/// fishing_unlock dialogue, waits for that dialogue to close, then leads the player into the
/// passive income screen and through the info and tap stages there.
/// </summary>
public class PassiveIncome : Tutorial.ITutorial
{
    public PassiveIncome()
    {
        this.AddStage(new TriggerDialogueSequence("fishing_unlock"), "FTUE_Unlock_Treant_Dialogue");
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_Passive_WaitDialogueEnd2");
        // Advances only when PassiveIncomeScreen is on top, so the stages after it run on that
        // screen.
        this.AddStage(new Home_Tap_Passive()                     , "FTUE_Passive_TapPassive");
        this.AddStage(new Passive_IncomeInfo()                   , "FTUE_Passive_IncomeInfo");
        this.AddStage(new Passive_TapIncome()                    , "FTUE_Passive_TapIncome");
        this.AddStage(new Passive_CollectInfo()                  , "FTUE_Passive_CollectInfo");
        this.AddStage(new Passive_SwitchInfo()                   , "FTUE_Passive_SwitchInfo");
    }
    
    public override string GetName()
    {
        return "Passive";
    }
    
    public override bool ShouldStart()
    {
        if( Passive.IsUnlocked() && ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen )
            return true;
        return false;
    }
}
