/// <summary>
/// Once Campaign.IsHardUnlocked() is true, it waits for the campaign map to be free of unlock
/// popups and dialogue, then triggers the campaign_win dialogue sequence.
/// </summary>
public class EndNormalCampaign : Tutorial.ITutorial
{
    public EndNormalCampaign()
    {
        this.AddStage(new Wait_Saga()                            , "EndNormalCampaign", "wait");
        this.AddStage(new TriggerDialogueSequence("campaign_win"),"EndNormalCampaignDialogue");
    }
    
    public override string GetName()
    {
        return "EndNormalCampaign";
    }
    
    public override bool ShouldStart()
    {
        return Campaign.IsHardUnlocked();
    }
}
