/*
 * Makes the bearer's target armor read as 0 whatever the incoming amount, and passes other stats
 * through.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class IgnoreArmorModifier : IModifier {
	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.TargetArmor) {
			return 0;
		}
		return amount;
	}
	public override string GetText() {
		return "Ignore Armor";
	}
}
