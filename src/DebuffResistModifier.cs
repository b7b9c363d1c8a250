/*
 * Screens each incoming modifier. Only stat debuffs, damage over time and move restrictions are
 * rolled against "chance" (default 100). A roll under the chance shows "RESISTED" and returns
 * false to reject that modifier. Failed rolls and all other buff types return true.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Chance to resist new debuffs (Stat Debuff, Damage over Time, Move Restriction)
public class DebuffResistModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override bool OnAddModifier(IModifier mod)
    {
        switch (mod.Type)
        {
            case BuffType.StatDebuff:
            case BuffType.DoT:
            case BuffType.MoveRestrict:
                int chance = Utils.JSONGet(_config, "chance", 100);
                bool result = Utils.RandLogic(0, 100) < chance;
                if (result)
                {
                    ScreenManager.Instance.HUDScreen.SpawnDriftText(_unit, "RESISTED", true);
                }

                return !result;
        }

        return true;
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        int chance = Utils.JSONGet(_config, "chance", 100);
        // At 100 or more the label drops the percentage, and GetDriftText follows the same rule.
        if (chance >= 100)
        {
            return "Resist Debuff";
        }

        return chance + " % Resist Debuf";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        int chance = Utils.JSONGet(_config, "chance", 100);
        if (chance >= 100)
        {
            return "Resist";
        }

        return chance + " % Resist";
    }
};
