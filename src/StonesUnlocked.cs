/// <summary>
/// Starts when Crates.IsUnlocked() is true and the campaign or Home screen is on top. The player is
/// then taken to Home, told about gold, led to the market, and taken through buying an item stone
/// and the item unlock that follows.
/// </summary>
public class StonesUnlocked : Tutorial.ITutorial
{
    public StonesUnlocked()
    {
        this.AddStage(new Resume_Home()                          , "Stones_Resume_Stone" , "stone");
        this.AddStage(new Saga_Tap_Home()                        , "Stone_TapHome");
        this.AddStage(new Home_GoldInfo()                        , "Stone_GoldInfo");
        this.AddStage(new Home_Tap_Market()                      , "Stone_TapMarket");
        this.AddStage(new Market_StonesInfo()                    , "Market_StoneInfo");
        this.AddStage(new Market_BuyItemStone()                  , "Market_BuyItemStone");
        this.AddStage(new Wait_ItemUnlock()                      , "Market_Wait_ItemUnlock");
        this.AddStage(new ItemUnlock_Info()                      , "Market_ItemUnlock_Info");
        this.AddStage(new ItemUnlock_LeaveForXP()                , "Market_ItemUnlock_LeaveForXP");
    }
    
    public override string GetName()
    {
        return "StonesUnlocked";
    }

    public override bool ShouldStart()
    {
        // Accepting either screen lets the tutorial begin on the map or at Home; Saga_Tap_Home
        // shows no arrow when Home is already on top.
        return Crates.IsUnlocked() && 
            (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen || ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen);
    }
}
