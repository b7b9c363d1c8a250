/*
 * Overrides only the two text methods, returning fixed labels for moving on the spawn turn, and
 * reads no config and hooks no events.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Can move during spawn turn
public class InitialTurnMoveModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Move during Spawn Turn";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Start Move";
    }
};
