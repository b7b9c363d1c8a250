/*
 * Applies reward objects to the saved team document and records what was granted in a
 * caller-supplied "given" summary. Give walks each reward key and routes it to the currency, XP,
 * unit, item or loot handlers. RollLoot picks one weighted drop from a loot table and feeds its
 * reward back into Give, using OwnsRewards to skip drops the team already has. The Debug methods
 * grant every unlocked unit or every item and then save.
 */
using DarkTonic.MasterAudio;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Assertions;

public class Rewards
{
	/// <summary>
	/// Unrecognised keys are ignored. Currency, XP and item entries write into given without a null
	/// check, so given must be non-null for them.
	/// </summary>
	public static void Give(ref JObject given, JObject rewards)
	{
		if (rewards == null)
			return;

        foreach (var entry in rewards)
        {
            if (entry.Key == "regular" || entry.Key == "unitxp" || entry.Key == "skillpoint") {
                GiveCurrency(ref given, entry.Key, entry.Value);
            }
            else if(entry.Key == "xp") {
                GiveXP(ref given, (int)entry.Value);
			}
			else if (entry.Key == "unit") {
				GiveUnit(ref given, (string)entry.Value);
			}
			else if (entry.Key == "units") {
				var units = entry.Value as JArray;
				if (units != null) {
					for (int i = 0; i < units.Count; ++i) {
						GiveUnit(ref given, (string)units[i]);
					}
				}
			}
			else if (entry.Key == "item") {
				GiveItem(ref given, (string)entry.Value);
			}
			else if (entry.Key == "items") {
				var items = entry.Value as JArray;
				if (items != null) {
					for (int i = 0; i < items.Count; ++i) {
						GiveItem(ref given, (string)items[i]);
					}
				}
			}
			else if (entry.Key == "loot") {
				RollLoot(ref given, (string)entry.Value);
			}
        }
    }

    public static void GiveCurrency(string currency, int amount)
    {
        JObject invent = BoardLogic.TeamDoc[ "inventory" ] as JObject;
        // Adds to the stored count, treating a missing currency as 0.
        invent[ currency ] = amount + Utils.JSONGet( invent, currency, 0 );
    }

	public static void GiveCurrency(ref JObject given, string currency, JToken amount)
	{
		JArray amountArr = amount as JArray;
		int amountInt = 0;
		if (amountArr != null) {
			// The array form [min, max] passes max + 1 as the upper bound, so [5, 10] calls
			// RandLogic(5, 11).
			amountInt = Utils.RandLogic((int)amountArr[0], (int)amountArr[1] + 1);
		}
		else {
			amountInt = (int)amount;
		}
		// Zero or negative amounts grant nothing and leave given untouched.
		if (amountInt > 0) {
			GiveCurrency(currency, amountInt);
			given[currency] = Utils.JSONGet(given, currency, 0) + amountInt;
		}
	}

	public static void GiveUnit(ref JObject given, string unit)
	{
		JObject units = BoardLogic.TeamDoc[ "units" ] as JObject;

		// Already-owned units are skipped entirely, so a duplicate neither resets level and xp nor
		// appears in given.
		if (units[ unit ] == null) {
			units[ unit ] = new JObject()
			{
				[ "level" ] = 1,
				[ "xp" ] = 0,
			};

			if (given != null) {
				if (given[ "units" ] == null) {
					given[ "units" ] = new JArray();
				}
				(given[ "units" ] as JArray).Add(unit);
			}

			Pips.AddNewUnit(unit);
		}
	}

	public static void GiveItem(ref JObject given, string item)
	{
		var equipment = BoardLogic.TeamDoc[ "equipment" ] as JObject;

		// Already-owned items are skipped, so they are neither re-created nor listed in given.
		if (equipment[ item ] == null) {
			equipment[ item ] = new JObject();

			if (given[ "items" ] == null) {
				given[ "items" ] = new JArray();
			}
			(given[ "items" ] as JArray).Add(item);

			Pips.AddNewItem(item);
		}
	}

    public static void GiveXP(int amount)
    {
        int newXP = amount + PlayerLevel.GetXP();
        BoardLogic.TeamDoc[ "xp" ] = newXP;
        // The new total is stored before TryLevelUp runs, so the level check sees the added XP.
        PlayerLevel.TryLevelUp();
    }

    public static void GiveXP(ref JObject given, int amount)
    {
        GiveXP(amount);
        given[ "xp" ] = Utils.JSONGet(given, "xp", 0) + amount;
    }

    /// <summary>
    /// Returns true only when every key is "unit" or "item" and already owned. Any other key, such
    /// as a currency, counts as not owned, so that drop stays eligible. A null reward counts as
    /// owned.
    /// </summary>
    public static bool OwnsRewards(JObject rewards)
    {
        if (rewards == null)
            return true;

        foreach (var entry in rewards) {
            switch (entry.Key) {
                case "unit":
                    if (!Inventory.HasUnit((string)entry.Value))
                        return false;
                    break;
                case "item":
                    if (!Inventory.HasItem((string)entry.Value))
                        return false;
                    break;
                default:
                    return false;
            }
        }

        return true;
    }

    public static void RollLoot(ref JObject given, string loot)
    {
        var lootTable = BoardLogic.CratesTuning["Loot"][loot] as JArray;
        if (lootTable == null)
            return;

        // A drop is unlocked when its "campaign" value is below this index, so an index of 3
        // unlocks campaigns 0 to 2.
        int currentMissionIndex = Campaign.GetNextMission("normal");

        // Gather together all campaign-unlocked drops that we don't already own
        int totalProbability = 0;
        for (int i = 0; i < lootTable.Count; ++i)
        {
            var drop = lootTable[i] as JObject;
            int dropWeight = Utils.JSONGet(drop, "p", 1);
            bool unlocked = (Utils.JSONGet(drop, "campaign", 0) < currentMissionIndex);
            if (unlocked && !Rewards.OwnsRewards(drop["reward"] as JObject))
            {
                totalProbability += dropWeight;
            }
        }

        // Weights are scaled by 1000. For example, with eligible weights 1 and 3, the pick falls
        // between 0 and 4000. Below 1000 it selects the first drop; otherwise 1000 is subtracted
        // and the second drop is chosen once the remainder is under 3000.
        int pick = Utils.RandLogic(0, totalProbability * 1000);

        // This pass must apply the same filter as the totalling loop. When no drop is eligible, it
        // grants nothing.
        for (int i = 0; i < lootTable.Count; ++i)
        {
            var drop = lootTable[i] as JObject;
            int dropWeight = Utils.JSONGet(drop, "p", 1);
            bool unlocked = (Utils.JSONGet(drop, "campaign", 0) < currentMissionIndex);
            if (unlocked && !Rewards.OwnsRewards(drop["reward"] as JObject))
            {
                pick -= dropWeight * 1000;
                if (pick < 0) {
                    Give(ref given, drop["reward"] as JObject);
                    break;
                }
            }
        }
    }

	public static void DebugGetAllUnits() {
		var given = new JObject();
		var units = BoardLogic.UnitsTuning[ "Units" ] as JObject;
		foreach (var entry in units) {
			// Only units that have an "unlocked" key, of any value, are granted.
			bool unlocked = entry.Value[ "unlocked" ] != null;
			if (unlocked) {
				GiveUnit(ref given, entry.Key);
			}
		}
		// Grants change only the in-memory team document until this save.
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void DebugGetAllItems() {
		var given = new JObject();
		var equipment = BoardLogic.EquipmentTuning[ "Equipment" ] as JObject;
		foreach (var entry in equipment) {
			GiveItem(ref given, entry.Key);
		}
		BoardLogic.Instance.SaveTeamDoc();
	}
}
