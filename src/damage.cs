/*
 * Defines two modifiers that react to combat hooks: ReflectDamageModifier sends damage back to
 * whoever hurt its unit, and KnockbackModifier pushes whatever its unit hits. Both read
 * "from_attack_only", but the defaults differ: false for reflect and true for knockback. That flag
 * decides whether damage that does not come from an attack also triggers them.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;

// Give damage back to those who attack
public class ReflectDamageModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override void OnAttacked(Unit originator, int damageTaken, bool fromAttack)
    {
        // Damage with no originator is not reflected.
        if (originator != null)
        {
            bool fromAttackOnly = Utils.JSONGet(_config, "from_attack_only", false);
            if (fromAttack || !fromAttackOnly)
            {
                int reflect = 0;
                // A flat "damage" wins over "percent". With percent 30 and 15 damage taken, 450 /
                // 100 gives 4. With neither key set, nothing is reflected.
                if (_config["damage"] != null)
                {
                    reflect = (int)_config["damage"];
                }
                else if (_config["percent"] != null)
                {
                    int percent = (int)_config["percent"];
                    reflect = (damageTaken * percent) / 100;
                }

                if (reflect > 0)
                {
                    // The returned damage is indirect, comes from this unit and passes false as
                    // the attack flag.
                    BoardLogic.Instance.CauseIndirectDamageToUnit(_unit, reflect, originator, false);
                }
            }
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {
        if (_config["damage"] != null)
        {
            return "Reflect " + ((int)_config["damage"]) + " Damage";
        }

        if (_config["percent"] != null)
        {
            int percent = (int)_config["percent"];
            return "Reflect " + percent + "% Damage";
        }

        return "Reflect Damage";
    }

    //-----------------------------------------------------------------------------
    public override string GetDriftText()
    {
        return "Reflect";
    }
};

// Chance to knock back the target when attacking
public class KnockbackModifier : IModifier
{
    //-----------------------------------------------------------------------------
    public override void OnAttack(Unit target, int damageTaken, bool fromAttack)
    {
        bool fromAttackOnly = Utils.JSONGet(_config, "from_attack_only", true);
        if (fromAttack || !fromAttackOnly)
        {
            int chance = Utils.JSONGet(_config, "chance", 100);
            // The modifier's own config goes to the Actions knockback functions, so its "distance"
            // (default 1) sets the push. The chance roll happens before the position check.
            if (Utils.RandLogic(0, 100) < chance && Actions.CanKnockback(_config, _unit, target.GetX(), target.GetY()))
            {
                Actions.Knockback(_config, _unit, target.GetX(), target.GetY());
            }
        }
    }

    //-----------------------------------------------------------------------------
    public override string GetText()
    {

        int chance = Utils.JSONGet(_config, "chance", 100);
        if (chance >= 100)
        {
            return "Kockback";
        }

        return chance + "% Knockback";
    }
};
