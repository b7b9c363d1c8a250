/*
 * Tracks talent tree progress. TeamDoc["tree"] maps a node name to its unlocked tier (0 when
 * absent), and SkillTreeTuning["SkillTree"] gives each node's tiers, required levels and
 * prerequisites. UnlockNode checks the prerequisites, the tier limit and the player level, then
 * spends a skill point and raises the node one tier. Player and Pips read these tiers to gate
 * equipment and markers.
 */
using Newtonsoft.Json.Linq;

public class PlayerTree
{
	public static int GetUnlockedTier(string node)
	{
		return Utils.JSONGet(BoardLogic.TeamDoc["tree"] as JObject, node, 0);
	}

	public static int GetMaxTier(string node)
	{
		var data = (BoardLogic.SkillTreeTuning["SkillTree"] as JObject)[node]["tiers"] as JArray;
		if (data == null)
			return 0;

		return data.Count;
	}

	public static int GetLevelRequired(string node, int tier = -1)
	{
		// The default -1 uses the current unlocked tier as the index, which gives the requirement
		// for the next unlock. Example: tier 0 unlocked reads data[0].
		if (tier < 0)
			tier = GetUnlockedTier(node);

		var data = (BoardLogic.SkillTreeTuning["SkillTree"] as JObject)[node]["tiers"] as JArray;
		if ((data != null) && (tier < data.Count))
			return Utils.JSONGet((data[tier] as JObject), "level", 0);
		// Returns 0 when no further tier exists or when tiers are missing.
		return 0;
	}

	// -------------------------------------------------------------------------------------------

	public static bool ArePrerequisitesFilled(string node)
	{
		var pre = (BoardLogic.SkillTreeTuning["SkillTree"][node] as JObject)["pre"] as JArray;
		if (pre == null)
			return true;

		for (int i = 0; i < pre.Count; ++i)
		{
			// A prerequisite counts as met once that node has at least tier 1.
			if (GetUnlockedTier((string)pre[i]) == 0)
				return false;
		}

		return true;
	}

	public static bool HaveNodesLocked()
	{
		var tuning = BoardLogic.SkillTreeTuning["SkillTree"] as JObject;
		var tree = BoardLogic.TeamDoc["tree"] as JObject;
		foreach (var kp in tuning)
		{
			// A node under its tuning's top tier still counts as locked.
			if (Utils.JSONGet(tree, kp.Key, 0) < GetMaxTier(kp.Key))
				return true;
		}

		return false;
	}

	// -------------------------------------------------------------------------------------------

	public static void UnlockNode(string node, long currTime)
	{
		int tier = GetUnlockedTier(node);
		int maxTier = GetMaxTier(node);
		int levelReq = GetLevelRequired(node);
		int playerLevel = PlayerLevel.Get();
		if (ArePrerequisitesFilled(node) && (tier < maxTier) && (playerLevel >= levelReq))
		{
			// One skill point is consumed before the new tier is recorded.
			Inventory.Consume("skillpoint", 1);

			var tree = BoardLogic.TeamDoc["tree"] as JObject;
			tree[node] = tier + 1;

			Analytics.UnlockTalenTreeNode(node, tier + 1);
		}
	}

	public static void DebugUnlockAll()
	{
		var tuning = BoardLogic.SkillTreeTuning["SkillTree"] as JObject;
		var tree = BoardLogic.TeamDoc["tree"] as JObject;
		foreach (var kp in tuning)
			tree[kp.Key] = 2;
	}
}
