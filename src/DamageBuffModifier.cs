/*
 * Adds the config's "damage" to outgoing damage against any target, and labels itself a debuff
 * when the amount is negative.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class DamageBuffModifier : IModifier {
	public override int ModifyDamage(int damage, Unit target) {
		// The result is not clamped, so 1 damage with -3 returns -2.
		damage += (int)_config[ "damage" ];
		return damage;
	}

	public override string GetText() {
		var amount = (int)_config[ "damage" ];
		if (amount >= 0) {
			return "+" + amount + " Damage";
		}
		return amount + " Damage";
	}

	public override string GetVFX() {
		return "buff_damage";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "damage" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
