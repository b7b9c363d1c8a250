/*
 * When a known unit hits the bearer, deals the config's "damage" back to that unit. This happens
 * only for attacks unless "from_attack_only" is set false.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class CounterattackModifier : IModifier {
	public override void OnAttacked(Unit originator, int damageTaken, bool fromAttack) {
		if (originator != null) {
			bool fromAttackOnly = Utils.JSONGet( _config, "from_attack_only", true);
			if (fromAttack || !fromAttackOnly) {
				int damage = (int)_config[ "damage" ];
				BoardLogic.Instance.CauseIndirectDamageToUnit( _unit, damage, originator, false );
			}
		}
	}

	public override string GetText() {
		return "Counterattack (" + (int)_config[ "damage" ] + " damage)";
	}

	public override string GetDriftText() {
		return "Counterattack";
	}
}
