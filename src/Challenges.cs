/*
 * Tracks one rotating challenge mission per team in TeamDoc "challenges", holding the current
 * mission, the previous one, a completion flag, a last_time timestamp and a short history.
 * RefreshChallenge sets up new teams and rolls a new mission once secs_to_reset seconds have
 * passed since last_time; CompleteChallenge pays the configured rewards, stamps the time and rolls
 * the next mission at once. While completed is true, GetMission reports last_mission, so the
 * player sees the challenge just finished until a refresh clears the flag. All times are server
 * seconds passed in by the caller.
 */
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Challenges
{
	public static bool IsUnlocked()
	{
		// Challenges are gated by the player tree's "challenge" tier.
		return PlayerTree.GetUnlockedTier("challenge") >= 1;
	}

	public static bool IsCompleted()
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		return Utils.JSONGet(challenges, "completed", false);
	}

	public static int GetTimeUntilNext(long currTime)
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		int lastTime = (int)challenges["last_time"];

		var tuning = BoardLogic.ChallengesTuning["Config"] as JObject;
		int secondsToReset = (int)tuning["secs_to_reset"];

		// A full reset period or more has elapsed, so a new challenge is due now.
		if (currTime - lastTime >= secondsToReset)
		{
			return 0;
		}

		// Client and server could be out of sync, but not enough relative to the reset time.
		int extraTime = 0;
		// If server time is behind last_time, the wait is the gap plus a full period. Example:
		// last 1000, now 990, reset 3600 gives extra 10 and a result of 3610.
		if (currTime < lastTime)
		{
			extraTime = (int)(lastTime - currTime);
			currTime = lastTime;
		}

		// Example: last 1000, now 1600, reset 3600 gives 3600 - 600 = 3000 seconds.
		return secondsToReset - (int)(currTime - lastTime) % secondsToReset + extraTime;
	}


	public static string GetMission(long currTime)
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		// With no mission stored yet, the first entry of the tuning list is used.
		if (challenges["mission"] == null)
		{
			return GetDefaultMission();
		}

		if (!IsCompleted())
		{
			return (string)challenges["mission"];
		}

		// RefreshMission moved the finished mission into last_mission, so that one is shown rather
		// than the newly rolled one.
		return (string)challenges["last_mission"];
	}

	private static string GetDefaultMission()
	{
		var challenges = BoardLogic.ChallengesTuning["Challenges"] as JArray;		
		return (string)challenges[0];
	}

	private static string RollMission(JArray history)
	{
		var challenges = BoardLogic.ChallengesTuning["Challenges"] as JArray;

		const int tries = 5;
		int numChallenges = challenges.Count;
		string mission = GetDefaultMission();
		// Makes up to five random picks and returns the first one missing from the recent history;
		// if all five repeat, the last pick is returned anyway.
		for (int i = tries; i > 0; i--)
		{
			int challengeIndex = Utils.RandLogic(0, numChallenges);
			mission = (string)challenges[challengeIndex];
			if (!Utils.JArrayContains(history, mission))
			{
				return mission;
			}
		}

		return mission;
	}

	public static bool NeedRefresh(long currTime)
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		long lastTime = (long)challenges["last_time"];

		var tuning = BoardLogic.ChallengesTuning["Config"] as JObject;
		int secondsToReset = (int)tuning["secs_to_reset"];

		// Uses the same elapsed-time test that RefreshChallenge uses to decide on a reset.
		return (int)(currTime - lastTime) >= secondsToReset;
	}

	public static void RefreshChallenge(long currTime)
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		long lastTime = (long)challenges["last_time"];

		// last_time 0 marks a team that has never had a challenge.
		if (lastTime == 0)
		{
			// New user.
			challenges["last_time"] = currTime;
			challenges["mission"] = GetDefaultMission();
		}
		else
		{
			// Reset challenge?
			var tuning = BoardLogic.ChallengesTuning["Config"] as JObject;
			int secondsToReset = (int)tuning["secs_to_reset"];
			if ((int)(currTime - lastTime) >= secondsToReset)
			{
				challenges["last_time"] = currTime;
				// last_time moves to the moment of refresh, not to a whole-period boundary.
				RefreshMission();
			}
		}

		// Unlock new challenge.
		challenges["completed"] = false;
	}

	public static JObject CompleteChallenge(long currTime)
	{
		var tuning = BoardLogic.ChallengesTuning["Config"] as JObject;
		var rewards = tuning["rewards"] as JObject;

		var given = new JObject();
		// Rewards come from Config and are the same for every challenge mission.
		Rewards.Give(ref given, rewards);

		// Check in new challenge.
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		// Stamping the completion time restarts the reset countdown from this moment.
		challenges["last_time"] = currTime;
		challenges["completed"] = true;

		// Choose next challenge.
		RefreshMission();

		return given;
	}

	private static void RefreshMission()
	{
		var challenges = BoardLogic.TeamDoc["challenges"] as JObject;
		if (challenges["mission"] == null)
		{
			challenges["last_mission"] = GetDefaultMission();
		}
		else
		{
			challenges["last_mission"] = challenges["mission"];
		}

		// Recall up to 10
		var history = challenges["history"] as JArray;
		history.Add(challenges["last_mission"]);
		// Only the 10 most recent missions are kept; the oldest entry is dropped first.
		if (history.Count > 10)
		{
			history.RemoveAt(0);
		}

		challenges["mission"] = RollMission(history);
	}
}
