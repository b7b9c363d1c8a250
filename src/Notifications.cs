/*
 * Schedules local device notifications for the player's timed events. Send reads the game state
 * (golem unlock time, campaign food recharge, passive charge and mission progress) and turns each
 * event into a delayed notification through the shared SendNotification helper. Each message uses
 * the numeric id of its Id category, and the gold and talent point messages share the Passive id.
 * Test sends every message type after five seconds and sets Testing, which stops Send from
 * scheduling until Clear resets it. Clear also cancels each category id.
 */
using UnityEngine;
using System;

public class Notifications
{
	private enum Id
	{
		Golem,
		Energy,
		Passive,
		Generic,
		LongTerm,
		MAX
	}

	private const int NOTIFICATION_ID = 1243051891;
	private static Color32 COLOR = new Color32(0, 182, 115, 255);
	/// <summary>
	/// Two hours in seconds (7200). Energy notifications are never scheduled sooner than this.
	/// </summary>
	private const int MIN_TIME_NOTIFICATION = 2 * 60 * 60;

	/// <summary>
	/// Set by Test and reset by Clear. While it is true, Send schedules nothing, so test messages
	/// do not mix with real ones.
	/// </summary>
	public static bool Testing = false;
	
	public static void Send()
	{
		if (Options.GetNotifications() && !Testing)
		{
			SendGolemNotification();
			SendEnergyNotification();
			SendPassiveNotification();
			SendGenericNotifications();
		}
	}

	public static void Test()
	{
		Testing = true;
		SendGolemNotification(5);
		SendEnergyNotification(5);
		SendGoldNotification(5);
		SendSkillPointNotification(5);
		SendFTUENotification(5);
		SendComeBackNotification(5);
	}

	public static void Clear()
	{
		Testing = false;
		LocalNotification.ClearNotifications();
		// Cancels ids 0 (Golem) through 4 (LongTerm). MAX only bounds the loop.
		for (int i = 0; i < (int)Id.MAX; ++i)
			LocalNotification.CancelNotification(i);
	}

	// -------------------------------------------------------------------------------------------

	static void SendGolemNotification(int seconds)
	{
		SendNotification(Id.Golem, seconds, "New Ally Available", "Log in to claim Old Crag!", "notify_icon_golem");
	}

	static void SendEnergyNotification(int seconds)
	{
		SendNotification(Id.Energy, seconds, "Food Full", "Continue your quest!", "notify_icon_energy");
	}

	static void SendGoldNotification(int seconds)
	{
		SendNotification(Id.Passive, seconds, "Fishing Rewards Ready", "Collect the Gold you earned now!", "notify_icon_gold");
	}
	
	static void SendSkillPointNotification(int seconds)
	{
		SendNotification(Id.Passive, seconds, "Fishing Rewards Ready", "Collect your Talent Point now!", "notify_icon_skilltree");
	}

	static void SendFTUENotification(int seconds)
	{
		SendNotification(Id.Generic, seconds, "Adventure Awaits!", "Help the Fairy save the forest!", "notify_icon_generic");
	}
	
	static void SendComeBackNotification(int seconds)
	{
		SendNotification(Id.LongTerm, seconds, "The World Needs You!", "Come back and fight the Ashblight!", "notify_icon_generic");
	}

	// -------------------------------------------------------------------------------------------
	
	static void SendGolemNotification()
	{
		int seconds = Inventory.SecondsToUnlockGolem();
		// Schedules only when the unlock is still ahead and at most 24 hours (86400 s) away. A
		// zero, negative or later time sends nothing.
		if ((seconds > 0) && (seconds <= 24 * 60 * 60))
			SendGolemNotification(seconds);
	}

	static void SendEnergyNotification()
	{
		int seconds = Energy.GetTimeUntilFullCharge("campaign", ServerTime.Get());
		if (seconds <= 0)
			return;

		// Example: food full in 1800 s is scheduled at 7200 s, so a nearly full bar does not
		// notify almost at once.
		if (seconds < MIN_TIME_NOTIFICATION)
			seconds = MIN_TIME_NOTIFICATION;
		SendEnergyNotification(seconds);
	}

	static void SendPassiveNotification()
	{
		if (Passive.IsUnlocked() == false)
			return;

		int seconds = Passive.GetTimeUntilFullCharge(ServerTime.Get());
		if (seconds <= 0)
			return;

		// Passive.GetTimeUntilFullCharge returns 0 for an empty type, so only a chosen type
		// reaches here. Any type other than "regular" or "skillpoint" gets the generic text.
		if (Passive.GetCurrentType() == "regular")
			SendGoldNotification(seconds);
		else if (Passive.GetCurrentType() == "skillpoint")
			SendSkillPointNotification(seconds);
		else
			SendNotification(Id.Passive, seconds, "Full", "Come and collect!", "notify_icon_generic");
	}

	static void SendGenericNotifications()
	{
		var tutorial = Tutorial.Instance.GetActiveTutorial();

		// FTUE / Come back
		if ((Campaign.GetNextMission("normal") < 15) && (Energy.GetTimeUntilFullCharge("campaign", ServerTime.Get()) <= 0))
			SendFTUENotification(60 * 60 * 8);
		// The come-back reminder at 48 h (172800 s) is scheduled on every Send.
		SendComeBackNotification(60 * 60 * 48);
	}

	// -------------------------------------------------------------------------------------------

	static void SendNotification(Id id, int seconds, string title, string text, string icon)
	{
		// The delay in seconds becomes a TimeSpan. All messages share COLOR, sound and light on
		// and vibration off, and differ only in id, delay, texts and icon.
		LocalNotification.SendNotification(
			(int)id,
			new TimeSpan(0, 0, seconds),
			title,
			text,
			COLOR,
			sound: true,
			vibrate: false,
			light: true,
			smallIcon: icon);
	}

}
