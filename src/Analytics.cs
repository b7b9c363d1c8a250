/*
 * Static facade that turns game events such as session start and end, tutorial steps, campaign
 * progress, missions, level ups, crate purchases and passive collection into records on one shared
 * Helios instance. ColdBoot must run first to create that instance, and most methods use
 * null-conditional calls so they do nothing before it exists. Each event is built by chaining
 * parameters and transactions onto the object Helios returns and ends with record(). Reward
 * JObjects are read key by key, and each recognised key becomes a transaction paired with the
 * matching current balance.
 */
using System;
using System.Text;
using ALVIVELAnalytics;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using UnityEngine;

[UsedImplicitly]
public class Analytics
{
    private static Helios TheHelios;

    public static void ColdBoot()
    {
        TheHelios = new Helios(BuildConfig.HeliosAppId, BuildConfig.HeliosApiKey);

        // The advertising identifier arrives through a callback, so device configuration may run
        // after the user and launch events below have been recorded.
        Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, error) =>
        {
            TheHelios.configureDevice(advertisingId, null, null, null, null, trackingEnabled, false);
        });

        // The user is keyed by Unity's device unique identifier, with the tracker's device id
        // attached as a second id.
        TheHelios?.newUser(SystemInfo.deviceUniqueIdentifier).addId("Kochava", Kochava.Tracker.GetDeviceId()).record();
        TheHelios?.gameLaunch();
        TheHelios?.newEvent("GameVersion", "0.1.0").record();
    }

    public static void StartSession()
    {
        TheHelios?.gameLaunch();
    }

    public static void OnDocsLoaded()
    {
        // Records an energy collection carrying the time since the campaign energy was full,
        // measured at the current server time.
        TheHelios?.collectEarnings("energy").addParameter("time_since_full", Energy.GetTimeSinceFull("campaign", ServerTime.Get())).record();
    }

    public static void EndSession()
    {
        TheHelios?.gameClose();
    }

    public static void TutorialStep(string tutorial, string stage, int stageNum)
    {
        // The stage number is zero-padded to three digits, so stageNum 7 with stage "intro" gives
        // the step name "007intro".
        TheHelios?.ftueStep(stageNum.ToString("D3") + stage).addParameter("tutorial", tutorial).record();
    }

    public static void TutorialComplete(string tutorial)
    {
        TheHelios?.tutorialComplete(tutorial).record();
    }

    public static void CampaignProgress(string campaign, int missionIndex)
    {
        TheHelios?.campaignProgression(campaign, missionIndex).record();
        // Reports the mission index against the total number of missions in the campaign.
        TheHelios?.progression(campaign, "mission_index", missionIndex, Campaign.GetMissions(campaign).Count, 1).record();
    }

    public static void MissionStart(string campaign, string mission, int energyCost)
    {
        // Joins the non-empty slot values of the team document's player object with commas; slots
        // weapon "sword", armor "" and ring "ruby" give "sword,ruby", and the first flag keeps
        // commas between items only.
        StringBuilder equipment = new StringBuilder();
        JObject playerEquipment = BoardLogic.TeamDoc["player"] as JObject;
        bool first = true;
        foreach (var slot in playerEquipment)
        {
            string item = (string) slot.Value;
            if (item != "")
            {
                if (!first)
                {
                    equipment.Append(",");
                }
                equipment.Append(item);
                first = false;
            }
        }

        int currentEnergy = Energy.Calculate("campaign", ServerTime.Get());
        // The energy cost goes in as a negative amount next to the current balance; hard_mode is 1
        // only for the "hard" campaign.
        TheHelios?.missionStart(mission).addTransaction("energy", "campaign", -energyCost, currentEnergy).addParameter("hard_mode", campaign == "hard" ? 1 : 0).addParameter("equipment", equipment.ToString()).record();
    }

    public static void MissionEnd(string campaign, string mission, bool victory, JObject rewards, System.Collections.Generic.List<string> unitsUsed)
    {
        Event e = TheHelios?.missionEnd(mission).addParameter("hard_mode", campaign == "hard" ? 1 : 0).addParameter("results", victory ? 1 : 0);
        if (rewards != null)
        {
            foreach (var reward in rewards)
            {
                // regular and xp amounts are paired with the current balances, units and items
                // report only the first array element with quantity 1, and any other key is
                // treated as a custom currency whose value is read as a string.
                switch (reward.Key)
                {
                    case "regular":
                        e.addTransaction("currency", "soft", (int) reward.Value, Inventory.Get("regular"));
                        break;
                    case "xp":
                        e.addTransaction("xp", "xp", (int) reward.Value, PlayerLevel.GetXP());
                        break;
                    case "units":
                        e.addTransaction("unit", (string) ((JArray) reward.Value)[0], 1, 1);
                        break;
                    case "items":
                        e.addTransaction("item", (string) ((JArray) reward.Value)[0], 1, 1);
                        break;
                    default: // Some custom Currency
                        e.addTransaction(reward.Key, (string) reward.Value, 1, 1);
                        break;
                }
            }
        }

        // Units are joined with commas, so the list "a", "b" becomes "a,b".
        StringBuilder unitsString = new StringBuilder();
        for (int i = 0; i < unitsUsed.Count; i++)
        {
            if (i > 0)
            {
                unitsString.Append(",");
            }
            unitsString.Append(unitsUsed[i]);
        }
        e.addParameter("units_used", unitsString.ToString());

        e.record();
    }

    public static void LevelUp(int level)
    {
        // A level up is recorded as granting one skill point, alongside the current skill point
        // balance.
        TheHelios?.userLevelUp(level, -1)
            .addTransaction("currency", "skillpoint", 1, Inventory.Get("skillpoint"))
            .record();
    }

    public static void BuyCrate(string crate, int cost, JObject rewards)
    {
        // The crate cost is recorded as negative soft currency; only units and items in the
        // rewards are recorded, and other keys are skipped.
        Event e = TheHelios?.purchase(crate).addTransaction("currency", "soft", -cost, Inventory.Get("regular")).addParameter("empty", Crates.IsEmpty(crate) ? 1 : 0);
        foreach (var reward in rewards)
        {
            switch (reward.Key)
            {
                case "units":
                    e.addTransaction("unit", (string) ((JArray) reward.Value)[0], 1, 1);
                    break;
                case "items":
                    e.addTransaction("item", (string) ((JArray) reward.Value)[0], 1, 1);
                    break;
            }
        }
        e.record();
    }

    public static void UnlockTalenTreeNode(string node, int level)
    {
        // The event name joins node and level, so node "armor" at level 2 becomes "armor2",
        // spending one skill point.
        TheHelios?.purchase(node + level).addTransaction("currency", "skillpoint", -1, Inventory.Get("skillpoint")).record();
    }

    public static void CollectPassive(string passive, JObject rewards, int timeSinceFull)
    {
        Event e = TheHelios?.collectEarnings(passive).addParameter("time_since_full", timeSinceFull);
        foreach (var pair in rewards)
        {
            // Only regular and skillpoint rewards become transactions; other keys are ignored.
            switch (pair.Key)
            {
                case "regular":
                    e.addTransaction("currency", "soft", (int) pair.Value, Inventory.Get("regular"));
                    break;
                case "skillpoint":
                    e.addTransaction("currency", "skillpoint", (int) pair.Value, Inventory.Get("skillpoint"));
                    break;
            }
        }
        e.record();
    }

    public static void SwitchPassive(string newType)
    {
        TheHelios?.newEvent("switch_passive", newType).record();
    }

    public static void PressHelp()
    {
        TheHelios?.uiClick("defeat_screen", "i_need_help").record();
    }
}
