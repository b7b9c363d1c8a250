/// <summary>
/// Starts when the inventory holds at least one skillpoint and the campaign screen is on top. It
/// takes the player to Home, through the talent point info, and into the talent tree to tap and
/// unlock Chest. It then goes back to the player screen to tap Chest, waits for the equip button
/// and taps Equip. Each stage advances on its own screen or button condition, in the order listed.
/// </summary>
public class Talent2 : Tutorial.ITutorial
{
    public Talent2()
    {
        this.AddStage(new Resume_Home()                          , "Resume_Talent2"         , "talent2");
        this.AddStage(new Saga_Tap_Home(false)                   , "Talent2_Saga_TapHome");
        this.AddStage(new Home_TalentPointInfo()                 , "Talent2_TalentPointInfo");
        this.AddStage(new Home_Tap_Player()                      , "Talent2_TapPlayer");
        this.AddStage(new Player_Tap_TalentTree()                , "Talent2_TapTalentTree");
        this.AddStage(new TalentTree_Tap_Chest()                 , "Talent2_TapChest");
        this.AddStage(new TalentTree_UnlockChest()               , "Talent2_ChestUnlock");
        this.AddStage(new Resume_Home()                          , "Talent2_Resume_Chest"   , "equip");
        this.AddStage(new TalentTree_Tap_Back()                  , "Talent2_TapBack");
        this.AddStage(new Home_Tap_Player()                      , "Talent2_Chest_TapPlayer");
        this.AddStage(new Player_Tap_Chest()                     , "Talent2_Chest_TapChest");
        this.AddStage(new Equipment_WaitEquipButton()            , "Talent2_Chest_WaitEquipButton");
        this.AddStage(new Equipment_Tap_Equip()                  , "Talent2_Chest_Equip");
    }
    
    public override string GetName()
    {
        return "Talent2";
    }

    public override bool ShouldStart()
    {
        // The condition >= 1 matches the > 0 test in Wait_TalentPointAvailable, so any positive
        // skillpoint count qualifies.
        return Inventory.Get("skillpoint") >= 1 && ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen;
    }
}
