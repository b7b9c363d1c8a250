/*
 * Tracks a passive resource stored in TeamDoc["passive"] with the fields amount, last_time and
 * type. Points accrue one per secs_per_point seconds after last_time, up to cap, with both values
 * read from BoardLogic.PassiveTuning["Passive"][type] at the unlocked level. Calculate derives the
 * current amount without writing anything. Collect pays that amount out as currency and resets the
 * counter, and Restart switches the type. Callers pass times as server time in seconds.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Passive
{
	public static bool IsUnlocked()
	{
		// Unlocks once the next normal campaign mission index reaches 12.
		return Campaign.GetNextMission("normal") >= 12;
	}

	public static int GetUnlockedLevel(string passiveType)
	{
		// No type
		if (passiveType == "")
			return -1;

		// Level is 1 when unlocked, and -1 when locked or when the type is empty.
		if (IsUnlocked())
			return 1;

		return -1;
	}

	public static int GetCap(string passiveType)
	{
		if (passiveType == "")
			return 0;

		var tuning = GetTuning(passiveType);
		return (int)tuning["cap"];
	}
	
	public static string GetCurrentType()
	{
		return Utils.JSONGet(BoardLogic.TeamDoc["passive"] as JObject, "type", "");
	}

	public static JObject GetTuning(string passiveType)
	{
		if (passiveType == "")
			return null;
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		// don't check if passiveType == passive["type"] to allow full play straight into chest crack!

		int level = GetUnlockedLevel(passiveType);
		var levels = BoardLogic.PassiveTuning["Passive"][passiveType] as JArray;
		// Clamps to the last tuning entry. Example: level 1 with a single-entry array reads index
		// 0.
		if (level >= levels.Count)
			level = levels.Count - 1;

		return levels[level] as JObject;
	}

	public static int Calculate(long currTime)
	{
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		int amount = (int)passive["amount"];
		long lastTime = (long)passive["last_time"];
		// When the clock is earlier than last_time, the stored amount is returned unchanged.
		if (currTime < lastTime)
			return amount;

		var type = GetCurrentType();
		if (type == "")
			return 0;

		var tuning = GetTuning(type);
		int tick = (int)tuning["secs_per_point"];
		int cap = (int)tuning["cap"];
		int val = amount;
		if ((val < cap) && (tick > 0))
		{
			// Calculate amount generated since previous check
			int inc = (int)(currTime - lastTime) / tick;
			val += inc;
			if (val > cap)
				val = cap;
		}

		return val;
	}

	public static int GetTimeUntilRecharge(long currTime)
	{
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		long lastTime = (long)passive["last_time"];
		int diffTimes = 0;
		if (currTime < lastTime)
		{
			// When currTime is before last_time, that gap is added on top and counting starts at
			// last_time.
			diffTimes = (int)(lastTime - currTime);
			currTime = lastTime;
		}

		var tuning = GetTuning(GetCurrentType());
		int tick = (int)tuning["secs_per_point"];
		// Example: tick 600 and 1900 s elapsed give 600 - 100 = 500 s. An exact multiple of tick
		// gives a full tick, not 0.
		return tick - (int)(currTime - lastTime) % tick + diffTimes;
	}

	public static int GetTimeUntilFullCharge(long currTime)
	{
		var type = GetCurrentType();
		if (type == "")
			return 0;

		int currAmount = Calculate(currTime);
		int cap = GetCap(type);
		if (currAmount >= cap)
			return 0;

		int secsUntilTick = GetTimeUntilRecharge(currTime);
		var tuning = GetTuning(type);
		int tick = (int)tuning["secs_per_point"];

		// Example: cap 10, current 5, next point in 500 s and tick 600 give 500 + 600 * 4 = 2900
		// s.
		return secsUntilTick + (tick * (cap - currAmount - 1));
	}

	public static int GetTimeSinceFull(long currTime)
	{
		// This may actually return negative values, thus indicating time until full has elapsed
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		long lastTime = (long)passive["last_time"];
		// Measures the time to fill from last_time. A positive result means the resource has been
		// full for that long.
		int secsUntilFull = GetTimeUntilFullCharge(lastTime);
		int secsElapsed = (int)(currTime - lastTime);

		if (secsElapsed < 0)
			return secsElapsed - secsUntilFull;

		if (secsUntilFull == 0)
			return secsElapsed;

		return secsElapsed - secsUntilFull;
	}

	public static JObject Collect(long currTime)
	{
		var type = GetCurrentType();
		if (type == "")
			return new JObject();

		int val = Calculate(currTime);
		int cap = GetCap(type);

		// If capped, no need for last_time adjusting
		int secsFromTick = 0;
		if (val < cap)
		{
			int secsNextTick = GetTimeUntilRecharge(currTime);
			var tuning = GetTuning(type);
			int tick = (int)tuning["secs_per_point"];
			// Start counting from here (e.g. for .5s we started counting when the new point was shown)
			secsFromTick = tick - secsNextTick;
		}

		// Give rewards
		var ret = new JObject();
		Rewards.GiveCurrency(ref ret, type, val);

		// Reset time
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		passive["amount"] = 0;
		passive["last_time"] = currTime - secsFromTick;

		return ret;
	}

	public static void Restart(string newType, long currTime)
	{
		// Reset
		var passive = BoardLogic.TeamDoc["passive"] as JObject;
		// Switching type drops any uncollected amount without paying it out.
		passive["amount"] = 0;
		passive["last_time"] = currTime;
		passive["type"] = newType;
	}
}
