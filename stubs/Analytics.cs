// Stand-in for the ALVIVEL Helios analytics SDK (ALVIVELAnalytics) and the Kochava tracker (Kochava):
// records the events the game builds and logs them; no network.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ALVIVELAnalytics
{
    public class Helios
    {
        /// <summary>Every event recorded (record() called), by any client, in order.</summary>
        public static readonly List<Event> Recorded = new List<Event>();

        public string AppId { get; }
        public string ApiKey { get; }

        public Helios(string appId, string apiKey)
        {
            AppId = appId;
            ApiKey = apiKey;
            UnityEngine.Debug.Log("[Helios] client " + appId);
        }

        // Builders: each returns an unrecorded event named after the call, its arguments as parameters
        // (named argN where the game's call does not say what the argument means).
        public Event newEvent(string name, string value) { return new Event(name).addParameter("value", value); }
        public Event newUser(string userId) { return new Event("newUser").addId("user", userId); }
        public Event ftueStep(string step) { return new Event("ftueStep").addParameter("step", step); }
        public Event tutorialComplete(string tutorial) { return new Event("tutorialComplete").addParameter("tutorial", tutorial); }
        public Event campaignProgression(string campaign, int mission) { return new Event("campaignProgression").addParameter("campaign", campaign).addParameter("mission", mission); }
        public Event missionStart(string mission) { return new Event("missionStart").addParameter("mission", mission); }
        public Event missionEnd(string mission) { return new Event("missionEnd").addParameter("mission", mission); }
        public Event collectEarnings(string source) { return new Event("collectEarnings").addParameter("source", source); }
        public Event purchase(string item) { return new Event("purchase").addParameter("item", item); }
        public Event uiClick(string screen, string element) { return new Event("uiClick").addParameter("screen", screen).addParameter("element", element); }
        public Event userLevelUp(int level, int arg2) { return new Event("userLevelUp").addParameter("level", level).addParameter("arg2", arg2); }

        public Event progression(string name, string stat, int value, int max, int arg5)
        {
            return new Event("progression").addParameter("name", name).addParameter("stat", stat)
                .addParameter("value", value).addParameter("max", max).addParameter("arg5", arg5);
        }

        // These are recorded at once (they hand back no event).
        public void gameLaunch() { new Event("gameLaunch").record(); }
        public void gameClose() { new Event("gameClose").record(); }

        public void configureDevice(string advertisingId, string a, string b, string c, string d, bool trackingEnabled, bool e)
        {
            new Event("configureDevice").addId("advertising", advertisingId)
                .addParameter("arg2", a).addParameter("arg3", b).addParameter("arg4", c).addParameter("arg5", d)
                .addParameter("trackingEnabled", trackingEnabled).addParameter("arg7", e).record();
        }
    }

    public class Event
    {
        public class Transaction
        {
            public string Type;
            public string Id;
            public int Amount;
            public int Balance;
            public override string ToString() { return Type + ":" + Id + " " + Amount + " -> " + Balance; }
        }

        public string Name { get; }
        public Dictionary<string, string> Ids { get; } = new Dictionary<string, string>();
        public Dictionary<string, object> Parameters { get; } = new Dictionary<string, object>();
        public List<Transaction> Transactions { get; } = new List<Transaction>();

        internal Event(string name) { Name = name; }

        public Event addId(string kind, string id) { Ids[kind] = id; return this; }

        public Event addParameter(string name, object value) { Parameters[name] = value; return this; }

        public Event addTransaction(string type, string id, int amount, int balance)
        {
            Transactions.Add(new Transaction { Type = type, Id = id, Amount = amount, Balance = balance });
            return this;
        }

        public void record()
        {
            lock (Helios.Recorded) Helios.Recorded.Add(this);
            UnityEngine.Debug.Log("[Helios] " + this);
        }

        public override string ToString()
        {
            return Name
                + " ids{" + string.Join(", ", Ids.Select(p => p.Key + "=" + p.Value)) + "}"
                + " params{" + string.Join(", ", Parameters.Select(p => p.Key + "=" + p.Value)) + "}"
                + " transactions[" + string.Join("; ", Transactions) + "]";
        }
    }
}

namespace Kochava
{
    public static class Tracker
    {
        static readonly string deviceId = Guid.NewGuid().ToString();

        /// <summary>A local id made once per process.</summary>
        public static string GetDeviceId() { return deviceId; }
    }
}
