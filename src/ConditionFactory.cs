/*
 * Maps condition names to SkillConditions predicates and to display phrases. Make and GetText
 * recognise the same eight names.
 */
using UnityEngine;

public static class ConditionFactory {
    /// <summary>
    /// Matching is exact and case-sensitive, and a null name also reaches the default.
    /// </summary>
    public static ConditionFunc Make(string conditionName) {
		switch (conditionName) {
			case "ground": return new ConditionFunc( SkillConditions.IsGround );
			case "flyer": return new ConditionFunc( SkillConditions.IsFlyer );
			case "not_morphed": return new ConditionFunc( SkillConditions.NotMorphed );
			case "not_undead": return new ConditionFunc( SkillConditions.NotUndead );
			case "is_undead": return new ConditionFunc( SkillConditions.IsUndead );
			case "tile_default": return new ConditionFunc( SkillConditions.IsTileDefault );
			case "tile_blocked": return new ConditionFunc( SkillConditions.IsTileBlocked );
			case "carrying_shield": return new ConditionFunc( SkillConditions.IsCarryingShield );
		}

        // fall-back default
        return new ConditionFunc( SkillConditions.True );
    }

    public static string GetText(string conditionName) {
		switch (conditionName) {
			case "ground": return "ground creatures";
			case "flyer": return "flying creatures";
			case "not_morphed": return "not polymorphed";
			case "not_undead": return "living";
			case "is_undead": return "undead";
			case "tile_default": return "empty tiles";
			case "tile_blocked": return "blocked tiles";
			case "carrying_shield": return "shields";
		}
		// An unrecognised name is shown as its raw text, while Make gives that same name the
		// SkillConditions.True predicate.
		return conditionName;
    }
}
