/// <summary>
/// Guided sequence that may start when the mission victory screen is on top for normal-campaign
/// Forest03. It takes the player from the campaign map to Home, into the talent tree to unlock the
/// 1Hand talent, then to the player screen to equip the RustySword item. Stages are added in the
/// order they are listed, and each one moves on through _tutorial.Advance() once its own screen or
/// button condition holds. The two Resume_Home stages carry an extra third argument.
/// </summary>
public class CrystalAndTalent : Tutorial.ITutorial
{
    public CrystalAndTalent()
    {
        // Holds until the campaign screen is on top with no unit unlock, item unlock or dialogue
        // visible, so the victory screen has been left before anything else is shown.
        this.AddStage(new Wait_Saga()                                    , "Talent_M7_Saga_Wait");
        this.AddStage(new TriggerDialogueSequence("talent_tree")         , "Talent_TalentTreeDialogue");
        this.AddStage(new Saga_Tap_Home()                                , "Talent_M7_TapHome");
        this.AddStage(new Resume_Home()                                  , "Talent_Resume_Talent"    , "talent1");
        this.AddStage(new Home_TalentPointInfo()                         , "Talent_TalentPointInfo");
        this.AddStage(new Home_Tap_Player()                              , "Talent_TapPlayer");
        this.AddStage(new Player_Tap_TalentTree()                        , "Talent_TapTalentTree");
        this.AddStage(new TalentTree_Tap_1Hand()                         , "Talent_Tap1Hand");
        this.AddStage(new TalentTree_1HandInfo()                         , "Talent_1HandInfo");
        this.AddStage(new TalentTree_Unlock1Hand()                       , "Talent_1HandUnlock");
        this.AddStage(new Resume_Home()                                  , "Talent_Resume_SkillPoint", "RustySword");
        this.AddStage(new TalentTree_Tap_Back()                          , "Talent_TapBack");
        this.AddStage(new Home_Tap_Player()                              , "Talent_RustySword_TapPlayer");
        this.AddStage(new Player_Tap_MainHand()                          , "Talent_RustySword_TapMainHand");
        this.AddStage(new Equipment_Tap_RustySword()                     , "Talent_RustySword_TapSword");
        this.AddStage(new Equipment_RustySwordInfo()                     , "Talent_RustySword_TapSword");
        this.AddStage(new Equipment_Tap_Equip()                          , "Talent_RustySword_Equip");
    }

    public override string GetName()
    {
        return "CrystalAndTalent";
    }

    public override bool ShouldStart()
    {
        if( ScreenManager.Instance.MissionVictoryScreen == ScreenManager.Instance.GetTopScreen() && ScreenManager.Instance.HUDScreen.GetMission() == "Forest03" && ScreenManager.Instance.HUDScreen.GetCampaign() == "normal" )
            return true;
        return false;
    }
}
