/*
 * Turns a JSON action config into an ActionDelegate that pairs a check function with an effect
 * function, both taken from Actions. Make reads only the config's "id" string, and New maps that
 * string to a fixed pair.
 */
using Newtonsoft.Json.Linq;

public static class ActionFactory {
	public static ActionDelegate Make(JObject config) {
		// If "id" is missing, the string cast yields null, and New returns the False/Null default
		// pair.
		return New( (string)config[ "id" ] );
	}

	private static ActionDelegate New(string actionName) {
		// Matching is exact and case-sensitive, so "Damage" or an unknown id falls through to the
		// False/Null pair below the switch.
		switch (actionName) {
			case "damage": return new ActionDelegate( Actions.CanDamage, Actions.Damage );
			case "fireball": return new ActionDelegate( Actions.CanDamage, Actions.Fireball );
			case "attack": return new ActionDelegate( Actions.CanDamage, Actions.AttackDamage );
			case "summon": return new ActionDelegate( Actions.CanSummon, Actions.Summon );
			case "hitandrun": return new ActionDelegate( Actions.CanDamage, Actions.HitAndRun );
			case "heal": return new ActionDelegate( Actions.CanHeal, Actions.Heal );
			case "teleport": return new ActionDelegate( Actions.CanTeleport, Actions.Teleport );
			case "knockback": return new ActionDelegate( Actions.CanKnockback, Actions.Knockback );
			case "steal_life": return new ActionDelegate( Actions.CanDamage, Actions.StealLife );
			case "double_attack": return new ActionDelegate( Actions.CanDamage, Actions.DoubleAttack );
			case "ram": return new ActionDelegate( Actions.CanRam, Actions.Ram );
			// cooldown_modify and splash use Actions.True as their check instead of a dedicated
			// Can... function like the other cases.
			case "cooldown_modify": return new ActionDelegate( Actions.True, Actions.CooldownModify );
			case "swap": return new ActionDelegate( Actions.CanSwap, Actions.Swap );
			case "splash": return new ActionDelegate( Actions.True, Actions.SplashDamage );
			case "change_tile": return new ActionDelegate( Actions.CanChangeTile, Actions.ChangeTile );
			case "line_aoe": return new ActionDelegate( Actions.CanDamage, Actions.LineAoE );
		}

        // fall-back default
        return new ActionDelegate( Actions.False, Actions.Null );
	}
}
