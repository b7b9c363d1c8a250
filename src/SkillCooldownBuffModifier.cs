/*
 * Adds the config's "cooldown" to SkillCooldown. Values of 4 or more are labelled "Instant
 * Cooldown", while 2 shows "+2 Cooldown" and -1 shows "-1 Cooldown".
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class SkillCooldownBuffModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.SkillCooldown) {
			amount += (int)_config[ "cooldown" ];
		}
		return amount;
	}

	public override string GetText() {
		var amount = (int)_config[ "cooldown" ];
		if (amount >= 4) {
			return "Instant Cooldown";
		} else if (amount >= 0) {
			return "+" + amount + " Cooldown";
		}
		return amount + " Cooldown";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "cooldown" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
