/*
 * Hides its unit while active. OnApply makes the unit's game object invisible and OnEnd makes it
 * visible again, so the two calls work as a pair. It also names an "invisible" visual effect and a
 * fixed label.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Become Invisible
public class InvisibleModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override void OnApply()
    {
        UnityInterface.SetInvisible(_unit.GameObject, true);
    }

    //-----------------------------------------------------------------------------
    public override void OnEnd()
    {
        UnityInterface.SetInvisible(_unit.GameObject, false);
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Invisible";
    }

    //-----------------------------------------------------------------------------
    public override string GetVFX()
    {
        return "invisible";
    }
};
