/*
 * Handles crate costs, availability and opening using CratesTuning, where each crate names a loot
 * table and each loot entry may carry a "campaign" threshold. That threshold is compared with the
 * normal campaign's next mission index to decide whether an entry is available yet. Opening tries
 * the crate's guarantees in order and falls back to a random roll of its loot table.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Crates
{
	public static bool IsUnlocked()
	{
		// Crates open once the normal campaign's next index reaches 9, that is, after nine
		// missions are won.
		return Campaign.GetNextMission("normal") >= 9;
	}

	// Crates
	public static int GetCost(string crate)
	{
		return (int)BoardLogic.CratesTuning["Crates"][crate]["cost"];
	}

	public static bool IsEmpty(string crate)
	{
		string lootTable = (string)BoardLogic.CratesTuning["Crates"][crate]["loot"];
		var loot = BoardLogic.CratesTuning["Loot"][lootTable] as JArray;
		if (loot == null)
		{
			return true;
		}

		int campaign = Campaign.GetNextMission("normal");
		for (int i = 0; i < loot.Count; i++)
		{
			var lootDef = loot[i] as JObject;
			// An entry is available once next exceeds its campaign value (campaign 3 opens at next
			// 4); the crate is non-empty if any available reward is not yet owned.
			if (Utils.JSONGet(lootDef, "campaign", 0) < campaign && !Rewards.OwnsRewards(lootDef["reward"] as JObject))
			{
				return false;
			}
		}

		return true;
	}

	public static bool IsUnitAvailable(string unit)
	{
		// Always looks in the "units" crate's loot table, whatever crate the unit might come from.
		string lootTable = (string)BoardLogic.CratesTuning["Crates"]["units"]["loot"];
		var loot = BoardLogic.CratesTuning["Loot"][lootTable] as JArray;
		int campaign = Campaign.GetNextMission("normal");
		for (int i = 0; i < loot.Count; i++)
		{
			var lootDef = loot[i] as JObject;
			if (Utils.JSONGet(lootDef["reward"] as JObject, "unit", "") == unit && Utils.JSONGet(lootDef, "campaign", 0) < campaign)
			{
				return true;
			}
		}

		return false;
	}

	public static JObject OpenCrate(string crate)
	{
		// Check the guarantees to see if they apply
		var crateDef = BoardLogic.CratesTuning["Crates"][crate] as JObject;
		var guarantees = crateDef["guarantees"] as JArray;
		JObject given = new JObject();
		if (guarantees != null)
		{
			for (int i = 0; i < guarantees.Count; i++)
			{
				var guarantee = guarantees[i] as JObject;
				Rewards.Give(ref given, guarantee);
				// A guarantee that adds nothing to given is passed over; the first one that adds
				// something ends the search.
				if (given.Count > 0)
				{
					break;
				}
			}
		}

		// If no guarantees were applicable, roll the random loot table
		if (given.Count == 0)
		{
			string lootTable = (string)crateDef["loot"];
			Rewards.RollLoot(ref given, lootTable);
		}

		return given;
	}
}
