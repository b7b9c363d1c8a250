/*
 * A modifier that adds the config's "armor" value to the Armor stat only. It reports itself as a
 * debuff when that value is negative.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ArmorBuffModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.Armor) {
			amount += (int)_config[ "armor" ];
		}
		return amount;
	}

	public override string GetText() {
		var amount = (int)_config[ "armor" ];
		if (amount >= 0) {
			return "+" + amount + " Armor";
		}
		// A negative amount already carries its sign, so -2 gives "-2 Armor".
		return amount + " Armor";
	}

	public override string GetVFX() {
		return "buff_armor";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "armor" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
