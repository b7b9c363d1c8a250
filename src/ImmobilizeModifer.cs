/*
 * Spends all of the bearer's moves at every turn start on either side. Because ClearOnMyTurn is
 * false, it counts down only on the other side's turns.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class ImmobilizeModifer : IModifier {
	public override void OnStartTurn(bool myTurn) {
		_unit.ConsumeAllMoves();
	}
	public override string GetText() {
		return "Immobilized";
	}

	public override bool ClearOnMyTurn {
		get {
			return false;
		}
	}
	public override BuffType Type {
		get {
			return BuffType.MoveRestrict;
		}
	}
}
