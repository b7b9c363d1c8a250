/*
 * A modifier that adds the config's "attack" value to AttackRange only. Its text and BuffType
 * follow that value's sign.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class AttackRangeBuffModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.AttackRange) {
			amount += (int)_config[ "attack" ];
		}
		return amount;
	}

	public override string GetText() {
		var amount = (int)_config[ "attack" ];
		if (amount >= 0) {
			return "+" + amount + " Range";
		}
		// A value of -1 prints as "-1 Range" because the number brings its own minus sign.
		return amount + " Range";
	}

	public override string GetVFX() {
		return "buff_range";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "attack" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
