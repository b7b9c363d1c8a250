/*
 * Reads and updates the team's campaign progress stored in BoardLogic.TeamDoc under "campaign",
 * using per-campaign tuning whose "schedule" array lists the missions in play order. A mission's
 * position in that schedule is compared with the stored "next" index to decide whether it is
 * unlocked, whether it costs energy and whether it pays gold. AdvanceMission, LogLoss and the
 * debug helper change the document in memory but never save it, so the caller must save. Winning
 * the last normal mission sets the hard campaign's "unlocked" flag, which IsUnlocked checks before
 * allowing any hard mission.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Campaign
{
	// Status

	public static bool IsHardUnlocked()
	{
		// Hard stays locked until AdvanceMission or the debug helper sets this flag; a missing
		// flag reads as false.
		var doc = BoardLogic.TeamDoc["campaign"]["hard"] as JObject;
		return Utils.JSONGet(doc, "unlocked", false);
	}

	// Current state

	public static JArray GetMissions(string campaign)
	{
		// A mission's index in this array is its position in the campaign, which every index
		// comparison below relies on.
		return BoardLogic.Instance.GetCampaignTuning(campaign)["schedule"] as JArray;
	}

	public static int GetNextMission(string campaign)
	{
		var doc = BoardLogic.TeamDoc["campaign"][campaign] as JObject;
		// "next" is the schedule index of the first mission not yet won, so next = 3 means
		// missions 0 to 2 are beaten; a missing value reads as 0.
		return Utils.JSONGet(doc, "next", 0);
	}

	public static string GetMissionName(string campaign, int index)
	{
		var missions = GetMissions(campaign);
		return (string)missions[index];
	}

	public static string GetMissionPrintName(string mission)
	{
		var missionDef = BoardLogic.MissionsTuning["Missions"][mission] as JObject;
		// Falls back to the mission key itself when the tuning gives no display name.
		return Utils.JSONGet(missionDef, "name", mission);
	}

	public static string GetVictoryConditionsText(string mission)
	{
		var missionDef = BoardLogic.MissionsTuning["Missions"][mission] as JObject;
		return Utils.JSONGet(missionDef, "victory_text", "Defeat all enemies");
	}

	/// <summary>
	/// Linear search by name; -1 means the mission is not in this campaign's schedule.
	/// </summary>
	public static int GetMissionIndex(string campaign, string mission)
	{
		var missions = GetMissions(campaign);
		for (int i = 0; i < missions.Count; i++)
		{
			if ((string)missions[i] == mission)
			{
				return i;
			}
		}
		return -1;
	}

	public static bool IsUnlocked(string campaign, string mission)
	{
		int index = GetMissionIndex(campaign, mission);
		if (index < 0)
		{
			return false;
		}

		// Hard needs to be unlocked first.
		if (campaign == "hard" && !IsHardUnlocked())
		{
			return false;
		}

		// You can play a mission only if it's on or before the next stage.
		int next = GetNextMission(campaign);
		// Example: with next = 3, indexes 0 to 3 are playable, which is every beaten mission plus
		// the first unbeaten one.
		return index <= next;
	}

	public static int GetEnergyCost(string campaign, string mission)
	{
		var campaignDef = BoardLogic.Instance.GetCampaignTuning(campaign);

		// Always free missions
		if (campaign == "normal" && Utils.JSONGet(BoardLogic.CampaignTuning["FreeMissions"] as JObject, mission, false))
		{
			return 0;
		}

		// Replayed missions are free
		int index = GetMissionIndex(campaign, mission);
		int next = GetNextMission(campaign);
		// Missions already won (index below next) are replays and cost no energy.
		if (index < next)
		{
			return 0;
		}

		// Every other mission costs the campaign's single flat "energy" value.
		return (int)campaignDef["energy"];
	}

	public static int GetGoldRewarded(string campaign, string mission)
	{
		int index = GetMissionIndex(campaign, mission);
		int next = GetNextMission(campaign);
		// Same rule AdvanceMission uses: only a first win pays, so replays report 0 gold.
		if (index < next)
		{
			return 0;
		}

		var campaignDef = BoardLogic.Instance.GetCampaignTuning(campaign);
		var rewards = campaignDef["rewards"][mission] as JObject;
		// Reports only the "regular" amount of the mission's reward; a missing entry gives 0.
		return Utils.JSONGet(rewards, "regular", 0);
	}

	public static int GetLosses(string campaign, string mission)
	{
		var doc = BoardLogic.TeamDoc["campaign"][campaign]["loss"] as JObject;
		// LogLoss creates the "loss" map on the first loss, so a team that has never lost has
		// none.
		if (doc == null)
		{
			return 0;
		}
		return Utils.JSONGet(doc, mission, 0);
	}

	public static JObject AdvanceMission(string campaign, string mission)
	{
		// Callers may only advance missions the team is allowed to play.
		Utils.Assert(IsUnlocked(campaign, mission));
		int index = GetMissionIndex(campaign, mission);
		int next = GetNextMission(campaign);
		// Because an unlocked mission has index <= next, this branch runs only when the frontier
		// mission is won for the first time; replays fall through and return null.
		if (index >= next)
		{
			// Advance mission.
			next = index + 1;
			var campaignDoc = BoardLogic.TeamDoc["campaign"][campaign] as JObject;
			campaignDoc["next"] = next;

			// Unlock hard.
			if (next >= GetMissions(campaign).Count && campaign == "normal")
			{
				var hardDoc = BoardLogic.TeamDoc["campaign"]["hard"] as JObject;
				hardDoc["unlocked"] = true;
			}

			// Give rewards.
			var campaignDef = BoardLogic.Instance.GetCampaignTuning(campaign);
			var rewards = campaignDef["rewards"][mission] as JObject;
			var awarded = new JObject();
			// awarded collects what Rewards.Give grants, and is returned so the caller can show or
			// log it.
			Rewards.Give(ref awarded, rewards);
			// Crate unlocking and crate contents in Crates depend on the normal campaign's next
			// index, which has just changed.
			Pips.SetCratesDirty();

			Analytics.CampaignProgress(campaign, next);

			return awarded;
		}

		return null;
	}

	public static void LogLoss(string campaign, string mission)
	{
		var doc = BoardLogic.TeamDoc["campaign"][campaign]["loss"] as JObject;
		if (doc == null)
		{
			doc = new JObject();
			BoardLogic.TeamDoc["campaign"][campaign]["loss"] = doc;
		}

		int value = Utils.JSONGet(doc, mission, 0);
		// The counter starts at 0 when absent, so the first loss stores 1.
		doc[mission] = value + 1;
	}

	// Hacks

	public static void DebugCompleteNormalCampaign()
	{
		var normalDoc = BoardLogic.TeamDoc["campaign"]["normal"] as JObject;
		// Setting next to the schedule length marks every normal mission won, the same state
		// AdvanceMission reaches after the last one.
		normalDoc["next"] = GetMissions("normal").Count;

		var hardDoc = BoardLogic.TeamDoc["campaign"]["hard"] as JObject;
		hardDoc["unlocked"] = true;
	}
}
