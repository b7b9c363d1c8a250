/*
 * Builds modifiers from config. The JObject overload reads "id" and "expiresIn", and the named
 * overload creates an instance through New and calls Init on it. Because Init runs inside the
 * factory, drift text, VFX and OnApply all happen as part of creation.
 */
using Newtonsoft.Json.Linq;

public static class ModifierFactory {
	public static IModifier Make(Unit giver, Unit target, JObject config) {
		var modifierName = (string)config[ "id" ];
		// When "expiresIn" is missing, a large default count of 999999 turns is used.
		var expiresIn = Utils.JSONGet(config, "expiresIn", 999999);
		return Make(giver, target, modifierName, config, expiresIn);
	}

	/// <summary>
	/// Callers such as AuraModifier pass a name and expiry that differ from the config's own "id",
	/// so the name here decides the type.
	/// </summary>
	public static IModifier Make(Unit giver, Unit target, string modifierName, JObject config, int expiresIn) {
		var modifier = New( modifierName );

		// New returns null for unknown names and for "extra_gold" and "luck", so callers must handle
		// a null result.
		if (modifier != null) {
			modifier.Init( giver, target, config, expiresIn );
		}

		return modifier;
	}

	/// <summary>
	/// Matching is exact and case-sensitive. The returned instance is not yet initialised.
	/// </summary>
	private static IModifier New(string modifierName) {
		switch (modifierName) {
			case "stun": return new StunModifier();
			case "immobilize": return new ImmobilizeModifer();
			case "bleed": return new BleedModifier();
			case "polymorph": return new PolymorphModifier();
			case "ignore_armor": return new IgnoreArmorModifier();
			case "armor_buff": return new ArmorBuffModifier();
			case "damage_buff": return new DamageBuffModifier();
			case "move_buff": return new MoveBuffModifier();
			case "health_buff": return new HealthBuffModifier();
			case "range_buff": return new AttackRangeBuffModifier();
			case "cooldown_buff": return new SkillCooldownBuffModifier();
			case "level_buff": return new LevelBuffModifier();
			case "counterattack": return new CounterattackModifier();
			case "melee_counterattack": return new MeleeCounterattackModifier();
			case "mind_control": return new MindControlModifier();
			case "aura": return new AuraModifier();
			case "block": return new BlockModifier();
			case "reflect_damage": return new ReflectDamageModifier();
			case "knockback": return new KnockbackModifier();
			case "debuff_resist": return new DebuffResistModifier();
			case "knockback_resist": return new KnockbackResistModifier();
			case "diagonal_move": return new DiagonalMoveModifier();
			case "initial_turn_move": return new InitialTurnMoveModifier();
			case "regen": return new RegenerationModifier();
			case "steal_life": return new StealLifeModifier();
			case "invisible": return new InvisibleModifier();
			case "jump_blocking": return new JumpBlockingModifier();
			case "extra_gold": return null;
            case "resurrect": return new ResurrectModifier();
			case "luck": return null;
			case "spawn_points": return new SpawnPointsModifier();
		}
		return null;
	}
}
