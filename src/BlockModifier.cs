/*
 * Cancels incoming damage by chance. On a DamageTaken call it rolls against "chance" (default
 * 100); when the roll is under it, it shows drift text and returns 0. Every other modifier type
 * passes the amount through unchanged.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Have a chance to completely avoid damage
public class BlockModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override int Modify(ModType modifier, int amount)
    {
        if (modifier == ModType.DamageTaken)
        {
            int chance = Utils.JSONGet(_config, "chance", 100);
            if (Utils.RandLogic(0, 100) < chance)
            {
                string driftText = Utils.JSONGet(_config, "drifttext", "BLOCKED");
                ScreenManager.Instance.HUDScreen.SpawnDriftText(_unit, driftText, true);
                amount = 0;
            }
        }

        return amount;
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        string text = Utils.JSONGet(_config, "text", "Block");
        int chance = Utils.JSONGet(_config, "chance", 100);
        if (chance >= 100)
        {
            return text;
        }

        // Below 100 the chance prefixes the label, so 40 gives "40% Block".
        return chance + "% " + text;
    }
}
