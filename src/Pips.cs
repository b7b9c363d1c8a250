/*
 * Decides where the UI shows attention markers (pips). Home is pipped when any of the fishing,
 * marketplace, player or units sections is pipped and that section's own screen is not on top.
 * Per-unit and per-item markers are name lists in TeamDoc["pips"]: AddNewUnit and AddNewItem
 * append names, and ClearUnit and ClearItems remove them. An item maps to a slot through the first
 * entry of its equipment tuning "slots". SetCratesDirty sets both crate flags so the crate results
 * are read again from Crates.IsEmpty.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Pips
{
	static bool sUnitCrateEmpty = false;
	static bool sUnitCrateDirty = true;
	static bool sItemCrateEmpty = false;
	static bool sItemCrateDirty = true;

	public static bool IsHomePipped()
	{
		var topScreen = ScreenManager.Instance.GetTopScreen();
		// A section is ignored while its own screen is topmost. The units section treats both the
		// list screen and the unit screen as its own.
		return ((topScreen != ScreenManager.Instance.PassiveIncomeScreen) && IsFishingPipped())
			|| ((topScreen != ScreenManager.Instance.CratesScreen) && IsMarketplacePipped())
			|| ((topScreen != ScreenManager.Instance.PlayerScreen) && IsPlayerPipped())
			|| (((topScreen != ScreenManager.Instance.UnitListScreen) && (topScreen != ScreenManager.Instance.UnitScreen)) && IsUnitsPipped());
	}

	public static bool InTutorial()
	{
		return (Tutorial.Instance.GetActiveTutorial() != null);
	}

	public static bool IsFishingPipped()
	{
		if (Passive.IsUnlocked() == false)
			return false;

		string type = Passive.GetCurrentType();
		// With passive unlocked but no type chosen, fishing counts as pipped.
		if (type == "")
			return true;

		int amount = Passive.Calculate(ServerTime.Get());
		int cap = Passive.GetCap(type);
		// Pipped once the resource is at or over its cap.
		return (amount >= cap);
	}

	public static bool IsMarketplacePipped()
	{
		// Needs at least 155 "regular" currency and at least one crate type that is not empty.
		return (Inventory.Get("regular") >= 155) && (IsUnitCrateEmpty() == false || IsItemCrateEmpty() == false);
	}

	public static bool IsUnitsPipped()
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
			return false;

		var units = pips["units"] as JArray;
		if (units == null)
			return false;

		return (units.Count > 0);
	}

	public static bool IsUnitPipped(string unit)
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
			return false;

		var units = pips["units"] as JArray;
		if (units == null)
			return false;

		return Utils.JArrayContains(units, unit);
	}

	public static bool IsPlayerPipped()
	{
		return IsTalentTreePipped() || IsItemsPipped();
	}

	public static bool IsTalentTreePipped()
	{
		return (Inventory.Get("skillpoint") > 0)
			&& PlayerTree.HaveNodesLocked();
	}

	public static bool IsItemsPipped()
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
			return false;

		var items = pips["items"] as JArray;
		if (items == null)
			return false;

		return (items.Count > 0);
	}

	public static bool IsItemPipped(string item)
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
			return false;

		var items = pips["items"] as JArray;
		if (items == null)
			return false;

		return Utils.JArrayContains(items, item);
	}

	public static bool IsPlayerSlotPipped(string slot)
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
			return false;

		var items = pips["items"] as JArray;
		if (items == null)
			return false;

		for (int i = 0; i < items.Count; ++i)
		{
			string item = (string)items[i];
			var eqDef = (BoardLogic.EquipmentTuning["Equipment"][item] as JObject)["slots"] as JArray;
			// Only the first slot listed in an item's definition is compared.
			if (slot == (string)eqDef[0])
				return true;
		}

		return false;
	}

	// -------------------------------------------------------------------------------------------

	static bool IsUnitCrateEmpty()
	{
		if (sUnitCrateDirty)
			sUnitCrateEmpty = Crates.IsEmpty("units");

		return sUnitCrateEmpty;
	}

	public static void SetCratesDirty()
	{
		sUnitCrateDirty = true;
		sItemCrateDirty = true;
	}

	static bool IsItemCrateEmpty()
	{
		if (sItemCrateDirty)
			sItemCrateEmpty = Crates.IsEmpty("items");

		return sItemCrateEmpty;
	}

	public static void AddNewUnit(string unit)
	{
		var units = GetOrCreate()["units"] as JArray;
		// Names are appended without a duplicate check.
		units.Add(unit);
	}

	public static void AddNewItem(string item)
	{
		var items = GetOrCreate()["items"] as JArray;
		items.Add(item);
	}

	public static void ClearItems(string slot)
	{
		var items = GetOrCreate()["items"] as JArray;
		if (items == null)
			return;

		var eqs = BoardLogic.EquipmentTuning["Equipment"] as JObject;
		// The index advances only when nothing was removed, because RemoveAt shifts the next
		// element into position i.
		for (int i = 0; i < items.Count;)
		{
			string item = (string)items[i];
			var eqDef = (eqs[item] as JObject)["slots"] as JArray;
			if (slot == (string)eqDef[0])
				items.RemoveAt(i);
			else
				++i;
		}
	}

	public static void ClearUnit(string unit)
	{
		var units = GetOrCreate()["units"] as JArray;
		if (units == null)
			return;

		Utils.JArrayRemove(units, unit);
	}

	static JObject GetOrCreate()
	{
		var pips = BoardLogic.TeamDoc["pips"] as JObject;
		if (pips == null)
		{
			// A new pips object starts with both arrays, so the callers' casts on a fresh object
			// succeed.
			pips = new JObject
			{
				["items"] = new JArray(),
				["units"] = new JArray()
			};

			BoardLogic.TeamDoc["pips"] = pips;
		}

		return pips;
	}

	// -------------------------------------------------------------------------------------------

}
