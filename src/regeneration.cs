/*
 * Holds two healing modifiers, both reporting BuffType.Regen. RegenerationModifier heals its unit
 * by a flat amount at the start of each of the owner's turns. StealLifeModifier heals its unit by
 * part of the damage it deals when attacking. All values come from the modifier's JSON config.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Regenerate Hp each turn
public class RegenerationModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override void OnStartTurn(bool myTurn)
    {
        if (myTurn)
        {
            // "health" is read by a direct cast with no default, and the heal is credited to the
            // modifier's giver.
            int regen = (int)_config["health"];
            _unit.ApplyHealth(_giver, regen);
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        return "Regenerate " + ((int)_config["health"]) + " health";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Regenerate";
    }

    // What class is this ? buff/debuff, both?
    public override BuffType Type { get { return BuffType.Regen; } }
};

// Steal life from the target when attacking
public class StealLifeModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override void OnAttack(Unit target, int damageTaken, bool fromAttack)
    {
        // A null target or zero damage dealt skips the steal entirely.
        if (target != null && damageTaken > 0)
        {
            bool fromAttackOnly = Utils.JSONGet(_config, "from_attack_only", true);
            if (fromAttack || !fromAttackOnly)
            {
                // Example: 9 damage at percent 50 gives 4 by integer division. minSteal 0 and
                // maxSteal, which defaults to that same 4, leave it at 4, while minSteal 5 raises
                // it to 5.
                int percent = Utils.JSONGet(_config, "percent", 100);
                int steal = (damageTaken * percent) / 100;
                int minSteal = Utils.JSONGet(_config, "minSteal", 0);
                int maxSteal = Utils.JSONGet(_config, "maxSteal", steal);

                steal = Utils.Clamp(steal, minSteal, maxSteal);

                _unit.ApplyHealth(target, steal);
            }
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        int percent = Utils.JSONGet(_config, "percent", 100);
        int min = Utils.JSONGet(_config, "minSteal", 0);
        // The label treats a maxSteal of 1000 or more as no cap, and equal min and max show a
        // fixed amount.
        int max = Utils.JSONGet(_config, "maxSteal", 1000);

        if (min == max)
            return "Steal " + min + " Life";

        if (max < 1000)
        {
            return "Steal Life (" + percent + "% of damage,  max " + max + ")";
        }
        return "Steal Life (" + percent + "% of damage)";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Steal Life";
    }

    // What class is this ? buff/debuff, both?
    public override BuffType Type { get { return BuffType.Regen; } }
};
