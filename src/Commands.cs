/*
 * Player actions, each of which changes team state through the logic classes, persists the team
 * document with SaveTeamDoc and, for several actions, reports to Analytics. Steps that depend on
 * time read ServerTime.Get(), so energy, challenges, passive income and the golem timer all use
 * the server clock. Several preconditions are enforced by Utils.Assert inside the called classes,
 * such as sufficient energy, sufficient inventory and mission unlock.
 */
using System.Collections.Generic;
using UnityEngine;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public static class Commands
{
	public static void StartMission(string campaign, string mission)
	{
		var energyCost = Campaign.GetEnergyCost(campaign, mission);
		// The cost is computed before play, so free missions and replays spend no energy.
		if (energyCost > 0)
		{
			Energy.Consume("campaign", energyCost, ServerTime.Get());
		}

		BoardLogic.Instance.SaveTeamDoc();

		Analytics.MissionStart(campaign, mission, energyCost);
	}

	public static JObject EndMission(string campaign, string mission, bool victory, List<string> unitsUsed)
	{
		JObject loot = null;

		if (victory)
		{
			// AdvanceMission returns null for replayed wins, so loot is null for replays as well
			// as losses.
			loot = Campaign.AdvanceMission(campaign, mission);
		}
		else
		{
			Campaign.LogLoss(campaign, mission);
		}
		
		BoardLogic.Instance.SaveTeamDoc();

		Analytics.MissionEnd(campaign, mission, victory, loot, unitsUsed);
		return loot;
	}

	public static void RefreshChallenges()
	{
		Challenges.RefreshChallenge(ServerTime.Get());
	}

	public static JObject CompleteChallenge()
	{
		var loot = Challenges.CompleteChallenge(ServerTime.Get());
		BoardLogic.Instance.SaveTeamDoc();

		return loot;
	}

	public static void UnlockSkillNode(string node)
	{
		PlayerTree.UnlockNode(node, ServerTime.Get());
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void EquipItem(string item)
	{
		Player.EquipItem(item);
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void UnequipSlot(string slot)
	{
		var item = Player.GetItem(slot);
		// An empty string means the slot holds nothing; the document is saved either way.
		if (item != "")
		{
			Player.UnequipItem(item);
		}

		BoardLogic.Instance.SaveTeamDoc();
	}

	public static JObject OpenCrate(string crate)
	{
		// Consume
		var cost = Crates.GetCost(crate);
		// The price is paid in "regular" before the contents are rolled, and Inventory.Consume
		// asserts that the balance covers it.
		Inventory.Consume("regular", cost);

		// Award contents
		JObject given = Crates.OpenCrate(crate);

		// For anyone cheating (rollbacks)
		BoardLogic.Instance.SaveTeamDoc();

		Analytics.BuyCrate(crate, cost, given);

		return given;
	}

	public static void LevelUpUnit(string unit)
	{
		var level = Inventory.GetUnitLevel(unit);
		// Unit level is capped at the player's level; at the cap nothing is charged or saved. A
		// unit the team doesn't own reads as level 0.
		if (level >= PlayerLevel.Get())
		{
			return;
		}

		// The cost is the unit XP still needed for the current level; it is 0 once enough XP is
		// banked, so nothing is consumed.
		int cost = Inventory.GetUnitLevelUpCost(unit);
		if (cost > 0)
		{
			Inventory.Consume("unitxp", cost);
		}
		Inventory.SetUnitLevel(unit, level + 1);
		BoardLogic.Instance.SaveTeamDoc();
	}

    public static JObject CollectPassive()
    {
		// Read before Collect, so the analytics value reflects the state before collection.
		int timeSince = Passive.GetTimeSinceFull(ServerTime.Get());

        // Add gold
        var loot = Passive.Collect(ServerTime.Get());

		// Reset timer
        BoardLogic.Instance.SaveTeamDoc();

		Analytics.CollectPassive(Passive.GetCurrentType(), loot, timeSince);

        return loot;
    }

	public static JObject RestartPassive(string newType)
	{
		long now = ServerTime.Get();

		var oldType = Passive.GetCurrentType();
		int timeSince = Passive.GetTimeSinceFull(now);

        // Add gold
        var loot = Passive.Collect(now);

		// Switch
		Passive.Restart(newType, now);

        BoardLogic.Instance.SaveTeamDoc();

		// Analytics
		if (loot != null && loot.Count > 0)
		{
			Analytics.CollectPassive(oldType, loot, timeSince);
		}
		Analytics.SwitchPassive(newType);

		return loot;
	}

	public static void StartTutorial(string tutorial, string stage, string resumePoint)
	{
		// The saved stage is resumePoint, the place a restarted tutorial continues from.
		BoardLogic.TeamDoc["tutorial"]["active"] = new JObject
		{
			{ "id", tutorial },
			{ "stage", resumePoint }
		};
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void AdvanceTutorialStage(string tutorial, string stage, int stageNum, string resumePoint)
	{
		var doc = BoardLogic.TeamDoc["tutorial"] as JObject;
		Utils.Assert((string)doc["active"]["id"] == tutorial);

		// If resume point set, save it
		if (resumePoint != "")
		{
			doc["active"]["stage"] = resumePoint;
			BoardLogic.Instance.SaveTeamDoc();
		}

		Analytics.TutorialStep(tutorial, stage, stageNum);
	}

	public static void CompleteTutorial(string tutorial)
    {
		var doc = BoardLogic.TeamDoc["tutorial"] as JObject;
		// Clearing the active tutorial and marking it completed are persisted together by the
		// single save below.
		doc["active"] = null;
		doc["completed"][tutorial] = true;
		BoardLogic.Instance.SaveTeamDoc();

		Analytics.TutorialComplete(tutorial);
	}

	public static void SetDangerZone(bool dz)
	{
		BoardLogic.TeamDoc["dz"] = dz;
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void MeetGolem()
	{
		Inventory.MeetGolem(ServerTime.Get());
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void GolemReady()
	{
		Inventory.GolemReady();
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void ClearUnitPip(string unit)
	{
		// Called when the player visits the screen
		Pips.ClearUnit(unit);
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void ClearItemsPip(string slot)
	{
		// Called when the player visits the screen
		Pips.ClearItems(slot);
		BoardLogic.Instance.SaveTeamDoc();
	}

	public static void SetPlayerName(string name)
	{
		BoardLogic.TeamDoc["name"] = name;
		BoardLogic.Instance.SaveTeamDoc();
	}
}
