/*
 * Counterattacks only when the attacker stands orthogonally next to the bearer, with the same
 * "from_attack_only" gate as the plain counterattack.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MeleeCounterattackModifier : IModifier {
	public override void OnAttacked(Unit originator, int damageTaken, bool fromAttack) {
		if (originator != null) {

			bool adjacent = false;
			// Adjacent means same column one row apart, or same row one column apart. Diagonals do
			// not count, so (3,4) against (4,5) gives no counterattack, and neither does the
			// bearer's own tile.
			if (originator.GetX() == _unit.GetX()) {
				int dy = originator.GetY() - _unit.GetY();
				if (dy == 1 || dy == -1) {
					adjacent = true;
				}
			}
			else if (originator.GetY() == _unit.GetY()) {
				int dx = originator.GetX() - _unit.GetX();
				if (dx == 1 || dx == -1) {
					adjacent = true;
				}
			}
			if (adjacent) {
				bool fromAttackOnly = Utils.JSONGet( _config, "from_attack_only", true );
				if (fromAttack || !fromAttackOnly) {
					int damage = (int)_config[ "damage" ];
					BoardLogic.Instance.CauseIndirectDamageToUnit( _unit, damage, originator, true );
				}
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
