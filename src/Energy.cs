/*
 * Models regenerating energy pools stored per type in TeamDoc "energy" as an amount and a
 * last_time, with the cap and secs_per_point taken from tuning. Energy is not ticked in the
 * background: Calculate derives the current value from elapsed time when asked, and
 * CalculateAndUpdate writes that value back before Consume or DebugAdd change it. The timer
 * queries derive seconds to the next point and to a full pool from the same two stored fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Energy
{
	public static int GetCap(string energyType)
	{
		var energyTuning = BoardLogic.Instance.GetEnergyTuning(energyType);
		return (int)energyTuning["cap"];
	}

	public static int Calculate(string energyType, long currTime)
	{
		var energy = BoardLogic.TeamDoc["energy"][energyType] as JObject;
		int amount = (int)energy["amount"];
		long lastTime = (long)energy["last_time"];

		// Bailout if the client is out of sync
		if (currTime < lastTime)
		{
			// If server time is earlier than last_time, no regeneration is credited.
			return amount;
		}

		var energyTuning = BoardLogic.Instance.GetEnergyTuning(energyType);
		int secondsPerPoint = (int)energyTuning["secs_per_point"];
		int cap = GetCap(energyType);

		// Get the new amount of energy
		int newAmount = amount;
		// A pool already at or above the cap, for example after DebugAdd, is left as it is; the
		// cap only limits regeneration.
		if (newAmount < cap && secondsPerPoint > 0)
		{
			// Example: amount 2, cap 5, 300 s per point and 1000 s elapsed gives 3 points, so
			// newAmount is 5; 2000 s would give 8, which is clamped to 5.
			int numPointsIncreased = (int)(currTime - lastTime) / secondsPerPoint;
			newAmount += numPointsIncreased;
			if (newAmount > cap)
			{
				newAmount = cap;
			}
		}

		return newAmount;
	}

	public static int GetTimeUntilRecharge(string energyType, long currTime)
	{
		var energy = BoardLogic.TeamDoc["energy"][energyType] as JObject;
		long lastTime = (long)energy["last_time"];

		// Client/server time sync
		int extraTime = 0;
		if (currTime < lastTime)
		{
			extraTime = (int)(lastTime - currTime);
			currTime = lastTime;
		}

		// Calc time until the next unit recharges
		var energyTuning = BoardLogic.Instance.GetEnergyTuning(energyType);
		int secondsPerPoint = (int)energyTuning["secs_per_point"];
		// Example: last 0, now 700, 300 s per point gives 300 - 100 = 200 s; if now were 10 s
		// behind last, 10 s would be added instead.
		return secondsPerPoint - (int)(currTime - lastTime) % secondsPerPoint + extraTime;
	}

	public static int GetTimeUntilFullCharge(string energyType, long currTime)
	{
		int energy = Calculate(energyType, currTime);
		int energyCap = GetCap(energyType);

		if (energy >= energyCap)
		{
			return 0;
		}

		var timeUntilNext = GetTimeUntilRecharge(energyType, currTime);
		var energyTuning = BoardLogic.Instance.GetEnergyTuning(energyType);
		int secondsPerPoint = (int)energyTuning["secs_per_point"];
		// The wait is the next point plus a full period for each point after it. Example: energy
		// 2, cap 5, next point in 200 s gives 200 + 300 * 2 = 800.
		return timeUntilNext + secondsPerPoint * (energyCap - energy - 1);
	}

	public static int GetTimeSinceFull(string energy, long currTime)
	{
		long lastTime = (long)( BoardLogic.TeamDoc["energy"][energy] as JObject )["last_time"];

		// The time to full is measured from last_time itself, so elapsed time minus that value is
		// how long the pool has been full, and it is negative while still filling. Example: full
		// at 800 s, 1000 s elapsed gives 200.
		int timeUntilFull = GetTimeUntilFullCharge(energy, lastTime);
		int timeSince = (int)(currTime - lastTime);
		if (timeSince < 0)
		{
			// This is black magic, but preserves the time until full on rollback
			return timeSince - timeUntilFull;
		}
		else if (timeUntilFull == 0)
		{
			// The pool was already full at last_time, so every elapsed second counts as time full.
			return timeSince;
		}

		return timeSince - timeUntilFull;
	}

	/// <summary>
	/// Below the cap, last_time moves only by the points refilled, keeping partial progress toward
	/// the next point.
	/// </summary>
	private static int CalculateAndUpdate(string energyType, long currTime)
	{
		// Updates will happen as a byproduct of check command server time
		int calculated = Calculate(energyType, currTime);

		// Update the energy & time
		var energy = BoardLogic.TeamDoc["energy"][energyType] as JObject;
		long lastTime = (long)energy["last_time"];
		int secondsPerPoint = (int)BoardLogic.Instance.GetEnergyTuning(energyType)["secs_per_point"];
		if (calculated < GetCap(energyType) && currTime > lastTime && secondsPerPoint > 0)
		{
			// Example: last 1000, now 1700, 300 s per point leaves a remainder of 100, so
			// last_time becomes 1600 and keeps 100 s toward the next point; at the cap last_time
			// becomes now.
			currTime -= (currTime - lastTime) % secondsPerPoint;
		}
		energy["amount"] = calculated;
		energy["last_time"] = currTime;

		return calculated;
	}

	// Commands
	public static void Consume(string energyType, int quantity, long currTime)
	{
		Utils.Assert(quantity >= 0);
		int calculated = CalculateAndUpdate(energyType, currTime);
		// Spending must not exceed the energy available after regeneration.
		Utils.Assert(calculated >= quantity);

		var energy = BoardLogic.TeamDoc["energy"][energyType] as JObject;
		energy["amount"] = calculated - quantity;
	}

	public static void DebugAdd(string energyType, int quantity, long currTime)
	{
		int calculated = CalculateAndUpdate(energyType, currTime);

		var energy = BoardLogic.TeamDoc["energy"][energyType] as JObject;
		// This can push the amount above the cap; Calculate then leaves it unchanged until it is
		// spent back below.
		energy["amount"] = calculated + quantity;

		// Unlike Consume, this saves the document itself.
		BoardLogic.Instance.SaveTeamDoc();
	}
}
