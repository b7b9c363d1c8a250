using System;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game the way the host does, from a clean engine and its own save folder,
/// and drives it with the host's commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
	protected readonly StringWriter Log = new StringWriter();

	protected GameTest()
	{
		Engine.Reset();
		// A new process: the tutorial singleton lives for the app's lifetime.
		Tutorial.Instance = new Tutorial();
		Directory.CreateDirectory(DataPath);
		Application.persistentDataPath = DataPath;
		Debug.Output = Log;
	}

	public void Dispose()
	{
		Engine.Reset();
		Debug.Output = Console.Out;
		try { Directory.Delete(DataPath, true); } catch (IOException) { }
	}

	protected string TeamPath => Path.Combine(DataPath, "sky", "team.json");
	protected JObject Team => JObject.Parse(File.ReadAllText(TeamPath));

	/// <summary>Starts from the boot scene; with consent given, runs until Frontend is up.</summary>
	protected void Boot(bool consent = true)
	{
		Program.Start(false);
		if (consent && !File.Exists(TeamPath)) Run("call GDPR.OnButtonSoundsGood", "wait 5");
	}

	/// <summary>Starts a saved player: the default save, edited.</summary>
	protected void BootWith(Action<JObject> edit)
	{
		var team = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "JSON", "defaultteamdoc.json")));
		edit(team);
		Directory.CreateDirectory(Path.GetDirectoryName(TeamPath));
		File.WriteAllText(TeamPath, team.ToString());
		Boot();
	}

	/// <summary>Starts a saved player who has no tutorial in progress: on Home.</summary>
	protected void BootAtHome()
	{
		BootWith(team => team["tutorial"]["active"] = null);
		Frames(3);
	}

	/// <summary>Starts the map editor on a copy of the data (the editor saves into it) and runs <paramref name="body"/> with it.</summary>
	protected void InEditor(Action<EditorHUD> body)
	{
		var assets = Application.streamingAssetsPath;
		Application.streamingAssetsPath = Path.Combine(DataPath, "assets");
		try {
			Directory.CreateDirectory(Path.Combine(Application.streamingAssetsPath, "JSON"));
			foreach (var f in Directory.GetFiles(Path.Combine(assets, "JSON")))
				File.Copy(f, Path.Combine(Application.streamingAssetsPath, "JSON", Path.GetFileName(f)));
			File.Copy(Path.Combine(assets, "buildconfig.json"), Path.Combine(Application.streamingAssetsPath, "buildconfig.json"));
			Program.Start(true);
			body(UnityEngine.Object.FindObjectOfType<EditorHUD>());
		}
		finally {
			Application.streamingAssetsPath = assets;
		}
	}

	/// <summary>Runs host commands (a frame after each); returns what they printed, log lines included.</summary>
	protected string Run(params string[] commands)
	{
		var output = new StringWriter();
		var before = Log.ToString().Length;
		Program.Run(new StringReader(string.Join("\n", commands)), output);
		return output + Log.ToString().Substring(before);
	}

	protected static void Frames(int n) => Program.Frames(n);
}
