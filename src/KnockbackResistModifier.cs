/*
 * Resists knockback by chance. OnSkillAction spots the action by comparing its Do delegate with
 * Actions.Knockback, then returns false when the roll is under "chance" (default 100). Any other
 * action returns true.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Chance to resist knockback
public class KnockbackResistModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override bool OnSkillAction(ActionDelegate action)
    {
        if (action.Do == Actions.Knockback)
        {
            int chance = Utils.JSONGet(_config, "chance", 100);
            return (Utils.RandLogic(0, 100) >= chance);
        }
        else
        {
            return true;
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        int chance = Utils.JSONGet(_config, "chance", 100);
        if (chance >= 100)
        {
            return "No Knockback";
        }

        return chance + "% No Knockback";
    }
};
