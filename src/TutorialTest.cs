/// <summary>
/// Tutorial with no stages, named Test followed by the mission, which may start during gameplay of
/// that mission in any campaign; for example, "Forest01" gives the name "TestForest01".
/// </summary>
public class TutorialTest : Tutorial.ITutorial
{
    private string _mission;

    public TutorialTest(string mission)
    {
        _mission = mission;
    }

    public override string GetName()
    {
        return "Test"+_mission;
    }

    public override bool ShouldStart()
    {
        return BoardLogic.Instance.IsInGameplay() && ScreenManager.Instance.HUDScreen.GetMission() == _mission;
    }
}
