/*
 * Overrides only the two text methods, returning fixed labels for jumping obstacles, and reads no
 * config and hooks no events.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Can cross any board difference
public class JumpBlockingModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Jump over obstacles";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Jump";
    }
};
