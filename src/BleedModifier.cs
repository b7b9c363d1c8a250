/*
 * A damage-over-time modifier: at the start of the bearer's turn, it deals the config's "damage"
 * as indirect damage credited to the unit that gave it.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class BleedModifier : IModifier {
	public override void OnStartTurn(bool myTurn) {
        if (myTurn) {
			int damage = (int)_config[ "damage" ];
			BoardLogic.Instance.CauseIndirectDamageToUnit( _giver, damage, _unit, false );
		}
	}

	public override string GetText() {
		return "Bleed";
	}

	public override BuffType Type {
		get {
			return BuffType.DoT;
		}
	}
}
