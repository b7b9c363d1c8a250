/*
 * At each start of the owner's turn, re-applies stat buffs to same-player units directly above,
 * below, left and right of this unit. Every config key that is present triggers its own buff kind,
 * and the whole config is passed on, so each child buff reads the same key. Each child modifier is
 * created with an expiry of 1.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;

public class AuraModifier : IModifier {
	public override void PostStartNewTurn(bool myTurn) {
		if (myTurn) {
			if (_config[ "damage" ] != null) {
				ApplyBuff( "damage_buff" );
			}
			if (_config[ "health" ] != null) {
				// Health and armor buffs go to any adjacent ally, while the other buffs only reach
				// allies whose minimum damage is above zero.
				ApplyBuff( "health_buff", true );
			}
			if (_config[ "move" ] != null) {
				ApplyBuff( "move_buff" );
			}
			if (_config[ "attack" ] != null) {
				ApplyBuff( "range_buff" );
			}
			if (_config[ "cooldown" ] != null) {
				ApplyBuff( "cooldown_buff" );
			}
			if (_config[ "armor" ] != null) {
				ApplyBuff( "armor_buff", true );
			}
		}
	}

	/// <summary>
	/// Checks keys in the same order as PostStartNewTurn but returns only the first match, so a
	/// config with several keys shows one label.
	/// </summary>
	public override string GetText() {
		if (_config[ "damage" ] != null) {
			return "+Damage Aura";
		}
		if (_config[ "health" ] != null) {
			return "+Health Aura";
		}
		if (_config[ "move" ] != null) {
			return "+Move Aura";
		}
		if (_config[ "attack" ] != null) {
			return "+Range Aura";
		}
		if (_config[ "cooldown" ] != null) {
			return "Cooldown Aura";
		}
		if (_config[ "armor" ] != null) {
			return "+Armor Aura";
		}
		return "";
	}

	private void ApplyBuff(string modifier, bool alwaysAcceptBuff = false) {
		int x = _unit.GetX();
		int y = _unit.GetY();

		ApplyBuff( modifier, x, y + 1, alwaysAcceptBuff );
		ApplyBuff( modifier, x, y - 1, alwaysAcceptBuff );
		ApplyBuff( modifier, x + 1, y, alwaysAcceptBuff );
		ApplyBuff( modifier, x - 1, y, alwaysAcceptBuff );
	}

	private void ApplyBuff(string modifier, int x, int y, bool alwaysAcceptBuff) {
		// Neighbours off the board are skipped, so units on an edge or corner buff fewer allies.
		if (!BoardLogic.Instance.IsValid( x, y ))
			return;

		var adjacentUnitAtTile = BoardLogic.Instance.GetUnitAtTile( x, y );
		if (adjacentUnitAtTile != null && adjacentUnitAtTile.GetPlayer() == _unit.GetPlayer()) {
			if (alwaysAcceptBuff || adjacentUnitAtTile.GetMinDamage() > 0) {
				// Create modifier instance for each unit this applies to
				var aura = ModifierFactory.Make( _unit, adjacentUnitAtTile, modifier, _config, 1 );
				if (aura != null) {
					adjacentUnitAtTile.AddModifier(aura);
					BoardLogic.Instance.OnUnitNumbersChanged( adjacentUnitAtTile );
				}
			}
		}
	}
}
