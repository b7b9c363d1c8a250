/*
 * Manages the avatar's equipment, stored in TeamDoc["player"] as a map from slot to item name,
 * where "" marks an empty slot. Slots and items are gated by comparing a talent tree node's
 * unlocked tier with the unlock node and tier in EquipmentTuning. EquipItem fills every slot
 * listed for an item, first clearing all slots of any item it displaces. ConfigFromEquipment adds
 * the base stats and the stats, skill and passives of the equipped items into one unit config.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Player
{
	public static string GetName()
	{
		// Returns "PLAYER" when no name is stored.
		return Utils.JSONGet(BoardLogic.TeamDoc, "name", "PLAYER");
	}

	public static bool IsSlotUnlocked(string slot)
	{
		var slotData = BoardLogic.EquipmentTuning["Slots"][slot]["unlock"] as JObject;
		int nodeTier = PlayerTree.GetUnlockedTier((string)slotData["node"]);
		int tier = (int)slotData["tier"];

		// Unlocked when the named node's tier reaches the required tier.
		return nodeTier >= tier;
	}

	public static string GetItem(string slot)
	{
		var player = BoardLogic.TeamDoc["player"] as JObject;
		return (string)player[slot];
	}

	public static bool IsItemEquipable(string item)
	{
		// Can be used as gear piece / skill?
		var itemData = BoardLogic.EquipmentTuning["Equipment"][item]["unlock"] as JObject;
		int nodeTier = PlayerTree.GetUnlockedTier((string)itemData["node"]);
		int tier = (int)itemData["tier"];

		return nodeTier >= tier;
	}

	public static bool HasItemToEquip(string slot)
	{
		var items = BoardLogic.EquipmentTuning["Equipment"] as JObject;
		var owned = BoardLogic.TeamDoc["equipment"] as JObject;
		foreach (var kp in owned)
		{
			string item = kp.Key;
			var itemProps = items[item] as JObject;
			// Only the item's first listed slot decides whether it fits.
			var itemSlot = (string)(itemProps["slots"] as JArray)[0];
			if (itemSlot == slot && IsItemEquipable(item))
				return true;
		}
		return false;
	}

	public static JObject ConfigFromEquipment()
	{
		var json = new JObject();
		json["prefab"] = "avatar_rigged";
		json["move"] = (int)(BoardLogic.EquipmentTuning["BasicStats"] as JObject)["move"];
		json["attack"] = (int)(BoardLogic.EquipmentTuning["BasicStats"] as JObject)["attack"];
		json["mindmg"] = (int)(BoardLogic.EquipmentTuning["BasicStats"] as JObject)["mindmg"];
		json["health"] = (int)(BoardLogic.EquipmentTuning["BasicStats"] as JObject)["health"];
		json["armor"] = (int)(BoardLogic.EquipmentTuning["BasicStats"] as JObject)["armor"];

		// For now, this is all passives combined
		var passives = new JArray();
		json["passives"] = passives;

		var player = BoardLogic.TeamDoc["player"] as JObject;
		var items = BoardLogic.EquipmentTuning["Equipment"] as JObject;
		foreach (var kp in player)
		{
			string item = (string)kp.Value;
			if (item == "")
				continue;
			// An item that fills both hand1 and hand2 is seen in both slots. Skipping hand2 counts
			// its stats and passives once.
			if ((kp.Key == "hand2") && (item == (string)player["hand1"]))
				continue;

			var itemProps = items[item] as JObject;
			if (itemProps == null)
				continue;

			var stats = itemProps["stats"] as JObject;
			if (stats != null)
			{
				foreach (var kp2 in stats)
					json[kp2.Key] = Utils.JSONGet(json, kp2.Key, 0) + (int)kp2.Value;
			}

			var skill = itemProps["skill"] as JObject;
			// Only one skill is kept: the one from whichever equipped item with a skill comes last
			// in slot order.
			if (skill != null)
				json["skill"] = skill;

			var passive = itemProps["passives"] as JArray;
			if (passive != null)
			{
				for (int i = 0; i < passive.Count; ++i)
					passives.Add(passive[i]);
			}
		}

		return json;
	}

	public static void EquipItem(string item)
	{
		if (IsItemEquipable(item) == false)
			return;

		var player = BoardLogic.TeamDoc["player"] as JObject;
		EquipItemInternal(item, player);
	}

	public static void EquipItemInternal(string item, JObject player)
	{
		var items = BoardLogic.EquipmentTuning["Equipment"] as JObject;
		var itemProps = items[item] as JObject;
		var itemSlots = itemProps["slots"] as JArray;
		for (int i = 0; i < itemSlots.Count; ++i)
		{
			string slot = (string)itemSlots[i];
			string thisItem = (string)player[slot];
			// Only empty on init. Ensures we get the domino effect when trying to equip stuffs
			if (thisItem != "")
			{
				var existingItemProps = items[thisItem] as JObject;
				var existingItemSlots = existingItemProps["slots"] as JArray;
				for (int j = 0; j < existingItemSlots.Count; ++j)
				{
					player[(string)existingItemSlots[j]] = "";
				}
			}
		}

		// Writes after all clearing is done, so the clearing pass cannot wipe the new item.
		for (int i = 0; i < itemSlots.Count; ++i)
		{
			player[(string)itemSlots[i]] = item;
		}
	}

	public static void UnequipItem(string item)
	{
		var player = BoardLogic.TeamDoc["player"] as JObject;
		UnequipItemInternal(item, player);
	}

	public static void UnequipItemInternal(string item, JObject player)
	{
		var items = BoardLogic.EquipmentTuning["Equipment"] as JObject;
		var itemProps = items[item] as JObject;
		var itemSlots = itemProps["slots"] as JArray;
		for (int i = 0; i < itemSlots.Count; ++i)
		{
			// Blanks the slots listed in the tuning without checking what they currently hold.
			player[(string)itemSlots[i]] = "";
		}
	}

}
