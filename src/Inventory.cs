/*
 * Provides read and write helpers over the team's inventory counts, equipment, unit records and
 * golem timer, plus item lookups in EquipmentTuning. Missing counts read as 0, and an unowned unit
 * reads as level 0 with no level-up cost, so callers can query any name. The "golem" field holds a
 * server-time deadline in seconds, which MeetGolem sets.
 */
using System;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Inventory
{
	public static int Get(string name)
	{
		var inv = BoardLogic.TeamDoc["inventory"] as JObject;
		return Utils.JSONGet(inv, name, 0);
	}

	public static bool HasUnit(string unit)
	{
		return GetUnit(unit) != null;
	}

	// EQUIPMENT

	public static bool HasItem(string item)
	{
		var equipment = BoardLogic.TeamDoc["equipment"] as JObject;
		// An item counts as owned if there is any entry under its name in equipment.
		return equipment[item] != null;
	}

	public static string GetItemRarity(string item)
	{
		var itemDef = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
		return Utils.JSONGet(itemDef, "rarity", "common");
	}

	// Used when not equipped
	public static string GetItemIcon(string item)
	{
		var itemDef = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
		return Utils.JSONGet(itemDef, "icon", "");
	}

	// UNIT

	public static JObject GetUnit(string unit)
	{
		return BoardLogic.TeamDoc["units"][unit] as JObject;
	}

	public static int GetUnitLevel(string unit)
	{
		var unitInstance = GetUnit(unit);
		if (unitInstance == null)
		{
			return 0;
		}

		return (int)unitInstance["level"];
	}

	public static int GetUnitLevelUpCost(string unit)
	{
		var unitInstance = GetUnit(unit);
		if (unitInstance == null)
		{
			return 0;
		}

		int currXp = (int)unitInstance["xp"];
		int level = (int)unitInstance["level"];
		// The XP table is indexed by the current level. Example: level 2, table[2] = 500, xp 350
		// gives 150 to go; surplus XP is clamped to 0.
		int xpRequired = (int)BoardLogic.LevelsTuning["Units"]["xp"][level];
		int toGo = xpRequired - currXp;
		if (toGo < 0)
		{
			toGo = 0;
		}

		return toGo;
	}

	public static int SecondsToUnlockGolem()
	{
		// Without a golem deadline, the Int32.MaxValue default keeps the golem locked; otherwise
		// the result is the seconds remaining, which is zero or negative once the deadline has
		// passed.
		return (int)(Utils.JSONGet(BoardLogic.TeamDoc, "golem", Int32.MaxValue) - ServerTime.Get());
	}

	public static bool IsGolemUnlocked()
	{
		return SecondsToUnlockGolem() <= 0;
	}

	// Commands

	public static void Consume(string name, int quantity)
	{
		var inv = BoardLogic.TeamDoc["inventory"] as JObject;
		int amt = Utils.JSONGet(inv, name, 0);
		// The assert stops any balance from going negative.
		Utils.Assert(amt >= quantity);

		int newAmt = amt - quantity;
		BoardLogic.TeamDoc["inventory"][name] = newAmt;
	}

	// Used for freebies and debug hax
	public static void SetUnitLevel(string unit, int level)
	{
		var unitInstance = GetUnit(unit);
		if (unitInstance != null)
		{
			// Sets XP to exactly what the levels below this one require, so the level-up cost stays
			// consistent with the level.
			int xpRequired = (int)BoardLogic.LevelsTuning["Units"]["xp"][level - 1];
			unitInstance["xp"] = xpRequired;
			unitInstance["level"] = level;
		}
	}

	// GOLEM

	public static void MeetGolem(long t)
    {
		JObject awards = null;
		// The awards record is not kept; this call only grants the Golem unit.
		Rewards.GiveUnit(ref awards, "Golem");
		// The golem unlocks 86400 s (24 hours) after it is met.
		BoardLogic.TeamDoc["golem"] = t + 60 * 60 * 24;
	}

	public static void GolemReady()
	{
 		BoardLogic.TeamDoc["golem_ready"] = true;
	}
}
