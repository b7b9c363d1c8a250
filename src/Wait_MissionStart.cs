using UnityEngine;

// This stage waits for a specific mission to start, so we can start explaining stuff
public class Wait_MissionStart : Tutorial.ITutorialStage
{
    private string _mission;

    public Wait_MissionStart(string mission)
    {
        _mission = mission;
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        // Waits for player 1's turn, the AI spawn to finish, no dialogue and the named mission, so
        // hints do not show over setup.
        if( BoardLogic.Instance.IsInGameplay() && BoardLogic.Instance.GetCurrentPlayer() == 1 && !ScreenManager.Instance.HUDScreen.IsWaitingForAISpawn() && !ScreenManager.Instance.DialogueScreen.IsVisible() && ScreenManager.Instance.HUDScreen.GetMission() == _mission )
            _tutorial.Advance();
    }
}
