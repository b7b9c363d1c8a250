/*
 * Derives the player level from XP using ascending thresholds in LevelsTuning, limited by the
 * Player cap, and keeps the level in TeamDoc["level"]. TryLevelUp raises the stored level when XP
 * allows it and grants one skill point per level gained.
 */
using Newtonsoft.Json.Linq;

public class PlayerLevel
{
	public static int Get()
	{
		return (int)BoardLogic.TeamDoc["level"];
	}

	public static int GetXP()
	{
		return (int)BoardLogic.TeamDoc["xp"];
	}

	public static int GetLevelCap()
	{
		return (int)BoardLogic.LevelsTuning["Player"]["cap"];
	}

	public static int CalculateLevelFromXP(int xp, string levelType)
	{
		int cap = GetLevelCap();
		var levelsData = BoardLogic.LevelsTuning[levelType]["xp"] as JArray;
		int level = 0;
		// The level is the count of leading thresholds at or below xp. Example: thresholds [0,
		// 100, 250] with xp 120 give level 2.
		while (level < levelsData.Count && level < cap && (int)levelsData[level] <= xp)
			++level;

		return level;
	}

	public struct LevelInfo
	{
		public int level;
		public int xp1;
		public int xp2;  // xp2=xp1 if max level
	}

	public static LevelInfo CalculateLevelInfo(int xp)
	{
		int cap = GetLevelCap();

		var levelsData = BoardLogic.LevelsTuning["Player"]["xp"] as JArray;
		int xp1 = 0;
		int i = 0;
		// Same example: xp1 ends at 100 and level at 2, and xp2 then reads 250 as the next
		// threshold.
		while (i < levelsData.Count && i < cap && (int)levelsData[i] <= xp)
		{
			xp1 = (int)levelsData[i];
			++i;
		}

		// At the cap or the last threshold xp2 equals xp1, so callers must handle a zero-width bar.
		int xp2 = (i < levelsData.Count && i < cap) ? (int)levelsData[i] : xp1;
		return new LevelInfo() { level = i, xp1 = xp1, xp2 = xp2 };
	}

	public static void TryLevelUp()
	{
		int newLevel = CalculateLevelFromXP(GetXP(), "Player");
		int currLevel = Get();
		if (newLevel > currLevel)
		{
			BoardLogic.TeamDoc["level"] = newLevel;

			// Example: rising from level 3 to 5 grants 2 points. The stored level is never
			// lowered.
			Rewards.GiveCurrency("skillpoint", newLevel - currLevel);
			Analytics.LevelUp(newLevel);
		}
	}
}
