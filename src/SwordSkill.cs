/// <summary>
/// Tutorial for mission Forest12 in the normal campaign that starts only if Player.GetItem("hand1")
/// returns rusty_sword. After the summoning turn ends, it runs FTUE_TapPlayer, explains the player
/// skill and then waits for that skill to be used.
/// </summary>
public class SwordSkill : Tutorial.ITutorial
{
    public SwordSkill()
    {
        this.AddStage(new Wait_SummoningEnd()                    , "FTUE_M8_SummoningEnd_Wait");
        this.AddStage(new FTUE_TapPlayer(0, 300)                 , "FTUE_M8_Tap_Player1");
        this.AddStage(new M8_PlayerSKillInfo()                   , "FTUE_M8_PlayerSkillInfo");
        this.AddStage(new M8_UsePlayerSkill()                    , "FTUE_M8_UsePlayerSkill");
    }
    
    public override string GetName()
    {
        return "SwordSkill";
    }
    
    public override bool ShouldStart()
    {
        if( BoardLogic.Instance.IsInGameplay() && 
            ScreenManager.Instance.HUDScreen.GetMission() == "Forest12" &&
            ScreenManager.Instance.HUDScreen.GetCampaign() == "normal" &&
            Player.GetItem("hand1") == "rusty_sword")
            return true;
        return false;
    }
}
