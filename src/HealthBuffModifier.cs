/*
 * A modifier that adds the config's "health" value to the Health stat only. It reports itself as a
 * debuff when that value is negative.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class HealthBuffModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.Health) {
			amount += (int)_config[ "health" ];
		}
		return amount;
	}

	public override string GetText() {
		var amount = (int)_config[ "health" ];
		if (amount >= 0) {
			return "+" + amount + " Health";
		}
		// A negative amount keeps its own sign, so -3 prints "-3 Health".
		return amount + " Health";
	}

	public override string GetVFX() {
		return "buff_health";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "health" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
