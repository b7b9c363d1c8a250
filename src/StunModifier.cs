/*
 * At every turn start on either side, spends the bearer's moves and attacks and then runs its
 * all-moves-done check. Expiry counts down only on the other side's turns.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class StunModifier : IModifier {
	public override void OnStartTurn(bool myTurn) {
		_unit.ConsumeAllMoves();
		_unit.ConsumeAllAttacks();

		_unit.CheckAllMovesDone();
	}

	public override string GetText() {
		return "Stunned";
	}

	public override string GetVFX() {
		return "stun";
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
