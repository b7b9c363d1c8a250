/*
 * Adds the config's "level" value to the Level stat, and marks itself a debuff when that value is
 * negative.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class LevelBuffModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.Level) {
			amount += (int)_config[ "level" ];
		}
		return amount;
	}

	public override string GetText() {
		var amount = (int)_config[ "level" ];
		if (amount >= 0) {
			return "+" + amount + " Level";
		}
		// A negative value keeps its sign, so -1 yields "-1 Level".
		return amount + " Level";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "level" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
