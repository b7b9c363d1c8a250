using UnityEngine;

// This stage waits until for player to win a specific mission
public class Wait_VictoryScreen : Tutorial.ITutorialStage
{
    private string _mission;

    public Wait_VictoryScreen(string mission)
    {
        _mission = mission;
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        // Victory on a different mission does not advance.
        if( ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.MissionVictoryScreen && ScreenManager.Instance.HUDScreen.GetMission() == _mission )
            _tutorial.Advance();
    }
}
