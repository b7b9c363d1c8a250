/// <summary>
/// Tutorial for gameplay of mission Skele14 in the normal campaign; ShouldStart checks gameplay,
/// mission and campaign together, and M32_DefenseRuneInfo runs once the dialogue screen is hidden.
/// </summary>
public class DefenseRune : Tutorial.ITutorial
{
    public DefenseRune()
    {
        this.AddStage(new Wait_DialogueEnd()                     , "FTUE_M32_WaitDialogueEnd1");
        this.AddStage(new M32_DefenseRuneInfo()                  , "FTUE_M32_DefenseRune_Info");
    }
    
    public override string GetName()
    {
        return "DefenseRune";
    }
    
    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == "Skele14" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal";
    }
}
