/*
 * Gives the unit's player one spawn point on every second turn start that belongs to that player.
 * _count rises only on the owner's turns, and each even count collects.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Collect 1 ember every 2 turns
public class SpawnPointsModifier : IModifier
{
    int _count = 0;

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Collect 1 Ember ever 2 turns";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Ember Collect";
    }

    //-----------------------------------------------------------------------------
    public override void OnStartTurn(bool myTurn)
    {
        if (myTurn)
        {
            _count++;
            // Turn 1 gives nothing, turn 2 gives one point, turn 3 gives nothing and turn 4 gives
            // another.
            if (_count % 2 == 0)
            {
                BoardLogic.Instance.CollectSpawnPoints(_unit.GetPlayer(), 1);
            }
        }
    }
};
