using UnityEngine;

// This stage waits until a specific mission is unlocked
public class Wait_MissionUnlocked : Tutorial.ITutorialStage
{
    private int _missionIndex;

    public Wait_MissionUnlocked(int missionIndex)
    {
        _missionIndex = missionIndex;
    }

    public override void Start()
    {
    }

    public override void Update()
    {
        // Compares the normal campaign's next mission index, so any mission at or past the index
        // advances.
        if( Campaign.GetNextMission("normal") >= _missionIndex )
            _tutorial.Advance();
    }
}
