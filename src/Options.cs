/*
 * Keeps the sound effect, music and notification switches as booleans under "options" in
 * BoardLogic.TeamDoc. Reads fall back to an empty object and a default of true, so a missing
 * option reads as on. Writes create the "options" object when it is absent and then save the team
 * doc.
 */
using Newtonsoft.Json.Linq;

public class Options
{
	/// <summary>
	/// GetOptions returns this fallback for reads but never puts it into the team doc.
	/// </summary>
	static readonly JObject sEmpty = new JObject();

	public static bool GetSFX()
	{
		return GetBool("sfx");
	}

	public static void SetSFX(bool yes)
	{
		SetBool("sfx", yes);
	}

	public static bool GetMusic()
	{
		return GetBool("music");
	}

	public static void SetMusic(bool yes)
	{
		SetBool("music", yes);
	}

	public static bool GetNotifications()
	{
		return GetBool("notifications");
	}

	public static void SetNotifications(bool yes)
	{
		SetBool("notifications", yes);
	}

	// -------------------------------------------------------------------------------------------

	static bool GetBool(string name, bool defaultValue = true)
	{
		// Default is true, so an option never set counts as enabled.
		return Utils.JSONGet(GetOptions(), name, defaultValue);
	}

	static void SetBool(string name, bool value)
	{
		// Every single change saves the whole team doc at once.
		GetOrCreateOptions()[name] = value;
		BoardLogic.Instance.SaveTeamDoc();
	}

	static JObject GetOptions()
	{
		var options = BoardLogic.TeamDoc["options"] as JObject;
		if (options == null)
		{
			options = sEmpty;
		}

		return options;
	}

	static JObject GetOrCreateOptions()
	{
		var options = BoardLogic.TeamDoc["options"] as JObject;
		if (options == null)
		{
			options = new JObject();
			BoardLogic.TeamDoc["options"] = options;
		}

		return options;
	}
}
