/*
 * Overrides only the two text methods, returning fixed labels for diagonal movement, and reads no
 * config and hooks no events.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Can move diagonally
public class DiagonalMoveModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Move Diagonally";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Diagonals";
    }
};
