/*
 * Changes movement by the config's "move" value. OnApply adds it to the moves left this turn, and
 * Modify adds it to MovementRange.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MoveBuffModifier : IModifier {
	public override void OnApply() {
        int movesLeft = _unit.GetMovesLeft() + (int)_config[ "move" ];
		_unit.SetMovesLeft( movesLeft );
        // The unit is flagged as not done moving only when the new count is positive.
        if (movesLeft > 0) {
            UnityInterface.SetUnitsMovesDone( _unit.GameObject, false);
        }
	}

	public override int Modify(ModType modifier, int amount) {
		if (modifier == ModType.MovementRange) {
			// If a buff would take you below base movement, we set it to that minimum instead
			int prevAmount = amount;
			amount += (int)_config[ "move" ];
			// A range of 6 with -3 becomes 3 and is raised to 5, while a range of 4 with -3 stays
			// 1 because it started below 5.
			if (amount < 5 && prevAmount >= 5) {
				amount = 5;
			}
		}
		return amount;
	}

	public override string GetText() {
		// The value is shown in tenths, so 20 shows "+2 Move", and integer division makes 5 show
		// "+0 Move".
		var amount = (int)_config[ "move" ] / 10;
		if (amount >= 0) {
			return "+" + amount + " Move";
		}
		return amount + " Move";
	}

	public override string GetVFX() {
		return "buff_moves";
	}

	public override BuffType Type {
		get {
			if ((int)_config[ "move" ] < 0) {
				return BuffType.StatDebuff;
			}
			return BuffType.StatBuff;
		}
	}
}
