/*
 * Hands the bearer to the giver's player while active. On end, it returns the bearer to the player
 * recorded at Init, before OnApply changed it.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class MindControlModifier : IModifier {
	private int _oldPlayer;

	public override void OnApply() {
		base.OnApply();

		_oldPlayer = _unit.GetPlayer();

		_unit.ChangePlayer(_giver.GetPlayer());
	}

	public override void OnEnd() {
		_unit.ChangePlayer(_player);
	}

	public override string GetVFX() {
		return "mind_control";
	}

	public override string GetText() {
		return "Mind Control";
	}

	public override string GetDriftText() {
		return "Controlled";
	}
}
