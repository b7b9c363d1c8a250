using System;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: loads the boot scene (or, with --editor, the editor scene) the way the phone does,
/// then runs frames and reads one command a line between them (see README).
/// </summary>
public static class Program
{
	public static int Main(string[] args)
	{
		Start(args.Contains("--editor"));
		Run(Console.In, Console.Out);
		return 0;
	}

	public static void Start(bool editor)
	{
		Scenes.Register();
		SceneManager.LoadNow(editor ? Scenes.Editor : Scenes.Boot);
		Frames(2);
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	public static void Run(TextReader input, TextWriter output)
	{
		string line;
		while ((line = input.ReadLine()) != null) {
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) continue;
			output.WriteLine("> " + line);
			try {
				if (!Command(line, output)) break;
			}
			catch (Exception e) {
				output.WriteLine("! " + (e.InnerException ?? e).Message);
			}
			Frames(1);
		}
	}

	/// <summary>Runs one command; false to quit.</summary>
	public static bool Command(string line, TextWriter output)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		var rest = line.Substring(words[0].Length).Trim();
		switch (words[0]) {
			case "call": Call(words[1], words.Skip(2).ToArray(), output); break;
			case "press": Press(rest); break;
			case "tap": Tap(int.Parse(words[1]), int.Parse(words[2])); break;
			case "drag": Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3]), int.Parse(words[4])); break;
			case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1])); break;
			case "pause": Engine.Broadcast("OnApplicationPause", true); break;
			case "resume": Engine.Broadcast("OnApplicationPause", false); break;
			case "wait": Frames(int.Parse(words[1])); break;
			case "show": Show(output); break;
			case "quit": return false;
			default: output.WriteLine("! unknown command " + words[0]); break;
		}
		return true;
	}

	/// <summary>What a scene button's listener does: a method of the active instance of a component (or a static one).</summary>
	public static object Call(string target, string[] args, TextWriter output)
	{
		int dot = target.LastIndexOf('.');
		var type = typeof(ScreenManager).Assembly.GetType(target.Substring(0, dot)) ?? throw new ArgumentException("no type " + target.Substring(0, dot));
		var methods = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.Where(m => m.Name == target.Substring(dot + 1) && m.GetParameters().Length == args.Length).ToArray();
		if (methods.Length == 0) throw new ArgumentException("no method " + target + " with " + args.Length + " arguments");
		var method = methods[0];
		object instance = null;
		if (!method.IsStatic) {
			var all = Engine.FindObjectsOfType(type, true).ToList();
			instance = all.FirstOrDefault(o => ((Component)o).gameObject.activeInHierarchy) ?? all.FirstOrDefault()
				?? throw new ArgumentException("no " + type.Name + " in the scene");
		}
		var values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
		var result = method.Invoke(instance, values);
		if (method.ReturnType != typeof(void)) output.WriteLine("= " + result);
		return result;
	}

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s);
		if (t == typeof(object)) return s == "null" ? null : s;
		if (!t.IsValueType && s == "null") return null;
		return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>Finds an object by its path from a scene root ("Root/child/child"); inactive ones too.</summary>
	public static GameObject Find(string path)
	{
		var parts = path.Split('/', 2);
		for (int i = 0; i < SceneManager.sceneCount; i++)
			foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects())
				if (root.name == parts[0]) {
					if (parts.Length == 1) return root;
					var t = root.transform.Find(parts[1]);
					if (t != null) return t.gameObject;
				}
		throw new ArgumentException("nothing at " + path);
	}

	public static void Press(string path) => Find(path).GetComponent<Button>().onClick.Invoke();

	static Vector2 TileToScreen(int x, int y) => Camera.main.WorldToScreenPoint(GameBoard.Instance.Tile2World(x, y));

	static HUD World() => HUD.Instance ?? throw new ArgumentException("no board HUD");

	/// <summary>
	/// Pointer down on the tile, through HUD "World" as the input module delivers it (a tap acts on press);
	/// with no active HUD, a click on the editor's EditorHUDClick.
	/// </summary>
	public static void Tap(int x, int y)
	{
		var p = TileToScreen(x, y);
		var e = new PointerEventData(EventSystem.current) { position = p, pressPosition = p };
		var editor = HUD.Instance != null && HUD.Instance.isActiveAndEnabled ? null : UnityEngine.Object.FindObjectOfType<EditorHUDClick>();
		if (editor != null) editor.OnPointerClick(e);
		else World().OnPointerDown(e);
	}

	public static void Drag(int x1, int y1, int x2, int y2)
	{
		var from = TileToScreen(x1, y1);
		var to = TileToScreen(x2, y2);
		var hud = World();
		var e = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
		hud.OnPointerDown(e);
		Frames(1);
		hud.OnBeginDrag(e);
		Frames(1);
		e.position = to;
		hud.OnDrag(e);
		Frames(1);
		hud.OnDrop(e);
		hud.OnEndDrag(e);
	}

	/// <summary>The top screen, then every active root with the texts active under it.</summary>
	public static void Show(TextWriter output)
	{
		var top = ScreenManager.Instance != null ? ScreenManager.Instance.GetTopScreen() : null;
		output.WriteLine("screen: " + (top != null ? top.name : "none"));
		for (int i = 0; i < SceneManager.sceneCount; i++)
			foreach (var root in SceneManager.GetSceneAt(i).GetRootGameObjects()) {
				if (!root.activeInHierarchy) continue;
				var texts = root.GetComponentsInChildren<TMP_Text>().Select(t => (t.transform, t.text))
					.Concat(root.GetComponentsInChildren<Text>().Select(t => (t.transform, t.text)))
					.Where(t => !string.IsNullOrEmpty(t.text)).ToList();
				if (texts.Count == 0) continue;
				output.WriteLine("[" + root.name + "]");
				foreach (var (t, text) in texts) output.WriteLine("  " + PathOf(t) + ": " + text.Replace("\n", " / "));
			}
	}

	static string PathOf(Transform t) => t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
}
