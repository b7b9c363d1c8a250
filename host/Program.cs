using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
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
				output.WriteLine("! " + e.Message);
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
			case "call": {
				// The target is the first words that end in <Component>.<Method> (a path may hold spaces).
				int end = 1;
				while (end < words.Length - 1 && !Regex.IsMatch(words[end], @"(^|/)[A-Za-z_]\w*\.[A-Za-z_]\w*$")) end++;
				Call(string.Join(" ", words, 1, end), words.Skip(end + 1).ToArray(), output);
				break;
			}
			case "press": Press(rest); break;
			case "type": Type(words[1], rest.Substring(words[1].Length).Trim()); break;
			case "select": {
				int picks = words.Reverse().TakeWhile(w => int.TryParse(w, out _)).Count();
				Select(string.Join(" ", words, 1, words.Length - 1 - picks), words.Skip(words.Length - picks).Select(int.Parse).ToArray());
				break;
			}
			case "touch": Input.SetTouches(new Touch[int.Parse(words[1])]); break;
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

	/// <summary>
	/// Runs a scene listener. An exception it throws is logged as the engine logs one from an event
	/// handler (so a development build's crash screen shows it), then refuses the command.
	/// </summary>
	static object Listener(Func<object> listener)
	{
		try { return listener(); }
		catch (Exception e) {
			e = (e as TargetInvocationException)?.InnerException ?? e;
			Debug.LogException(e);
			throw new ArgumentException(e.GetType().Name + ": " + e.Message);
		}
	}

	static void Listener(Action listener) => Listener(() => { listener(); return null; });

	/// <summary>
	/// What a scene button's listener does: a method of the component at the path ("Path/Component.Method"),
	/// else of the active instance (or a static one). A hidden object's listener cannot be called.
	/// </summary>
	public static object Call(string target, string[] args, TextWriter output)
	{
		int slash = target.LastIndexOf('/'), dot = target.LastIndexOf('.');
		string typeName = target.Substring(slash + 1, dot - slash - 1), name = target.Substring(dot + 1);
		var type = typeof(ScreenManager).Assembly.GetType(typeName) ?? throw new ArgumentException("no type " + typeName);
		var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static)
			.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length)
			?? throw new ArgumentException("no method " + typeName + "." + name + " with " + args.Length + " arguments");
		object instance = null;
		if (!method.IsStatic)
			instance = slash < 0
				? Engine.FindObjectsOfType(type, false).FirstOrDefault() ?? throw new ArgumentException("no active " + typeName)
				: Component(Active(target.Substring(0, slash)), type, target.Substring(0, slash));
		var values = method.GetParameters().Select((p, i) => Parse(args[i], p.ParameterType)).ToArray();
		var result = Listener(() => method.Invoke(instance, values));
		if (method.ReturnType != typeof(void)) output.WriteLine("= " + result);
		return result;
	}

	static object Parse(string s, Type t)
	{
		if (t == typeof(string)) return s;
		if (t.IsEnum) return Enum.Parse(t, s);
		if (t == typeof(object)) return s == "null" ? null : s;
		if (!t.IsValueType && s == "null") return null;
		if (t == typeof(GameObject)) return Find(s);
		if (typeof(Component).IsAssignableFrom(t)) return Component(Find(s), t, s);
		return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
	}

	static Component Component(GameObject go, Type type, string path)
		=> go.GetComponents<Component>().FirstOrDefault(type.IsInstanceOfType) ?? throw new ArgumentException("no " + type.Name + " at " + path);

	/// <summary>
	/// Finds an object by its path from a scene root ("Root/child/child"), inactive ones too; "Name#n" is the
	/// n-th of the siblings that share that name. A path that names nothing is refused; nothing is made.
	/// </summary>
	public static GameObject Find(string path)
	{
		Transform found = null;
		foreach (var part in path.Split('/'))
			found = Sibling(Children(found), part, path);
		return found.gameObject;
	}

	/// <summary>A transform's children; for null, the roots of every loaded scene.</summary>
	static IEnumerable<Transform> Children(Transform parent) => parent != null
		? Enumerable.Range(0, parent.childCount).Select(parent.GetChild)
		: Enumerable.Range(0, SceneManager.sceneCount).SelectMany(i => SceneManager.GetSceneAt(i).GetRootGameObjects()).Select(g => g.transform);

	static Transform Sibling(IEnumerable<Transform> siblings, string part, string path)
	{
		var m = Regex.Match(part, @"^(.*)#(\d+)$");
		int n = m.Success ? int.Parse(m.Groups[2].Value) : 1;
		if (m.Success) part = m.Groups[1].Value;
		return siblings.Where(t => t != null && t.name == part).Skip(n - 1).FirstOrDefault() ?? throw new ArgumentException("nothing at " + path);
	}

	/// <summary>The object at the path, when it is shown: a hidden one can't be pressed or typed into.</summary>
	static GameObject Active(string path)
	{
		var go = Find(path);
		return go.activeInHierarchy ? go : throw new ArgumentException("hidden: " + path);
	}

	public static void Press(string path) => Listener(((Button)Component(Active(path), typeof(Button), path)).onClick.Invoke);

	/// <summary>The text typed into the input field at the path.</summary>
	public static void Type(string path, string text)
	{
		switch (Component(Active(path), typeof(Selectable), path)) {
			case InputField f: f.text = text; break;
			case TMP_InputField f: f.text = text; break;
			default: throw new ArgumentException("no input field at " + path);
		}
	}

	/// <summary>Picks an option of the dropdown at the path, which fires its onValueChanged; several indices set a multi-select's values.</summary>
	public static void Select(string path, int[] picks)
	{
		var dropdown = Component(Active(path), typeof(Selectable), path);
		var options = dropdown switch {
			Dropdown d => d.options.Count,
			TMP_Dropdown d => d.options.Count,
			_ => throw new ArgumentException("no dropdown at " + path),
		};
		if (picks.Length == 0 || picks.Any(i => i < 0 || i >= options)) throw new ArgumentException("no such option at " + path);
		if (dropdown is TMP_MultiDropdown multi) multi.values = picks.ToList();
		else if (picks.Length > 1) throw new ArgumentException("not a multi-select dropdown: " + path);
		else if (dropdown is Dropdown d) Listener(() => d.value = picks[0]);
		else Listener(() => ((TMP_Dropdown)dropdown).value = picks[0]);
	}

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
		if (editor != null) Listener(() => editor.OnPointerClick(e));
		else Listener(() => World().OnPointerDown(e));
	}

	public static void Drag(int x1, int y1, int x2, int y2)
	{
		var from = TileToScreen(x1, y1);
		var to = TileToScreen(x2, y2);
		var hud = World();
		var e = new PointerEventData(EventSystem.current) { position = from, pressPosition = from };
		Listener(() => hud.OnPointerDown(e));
		Frames(1);
		Listener(() => hud.OnBeginDrag(e));
		Frames(1);
		e.position = to;
		Listener(() => hud.OnDrag(e));
		Frames(1);
		Listener(() => { hud.OnDrop(e); hud.OnEndDrag(e); });
	}

	/// <summary>
	/// The top screen; under every active root, the texts active under it, each active input field's text
	/// and each active dropdown's chosen option; then the units on the board.
	/// </summary>
	public static void Show(TextWriter output)
	{
		var top = ScreenManager.Instance != null ? ScreenManager.Instance.GetTopScreen() : null;
		output.WriteLine("screen: " + (top != null ? top.name : "none"));
		foreach (var root in Children(null).Select(t => t.gameObject)) {
			if (!root.activeInHierarchy) continue;
			var lines = Lines<TMP_Text>(root, t => t.text).Concat(Lines<Text>(root, t => t.text))
				.Concat(Lines<InputField>(root, f => "field \"" + f.text + "\"")).Concat(Lines<TMP_InputField>(root, f => "field \"" + f.text + "\""))
				.Concat(Lines<Dropdown>(root, d => Option(d.value, d.options.Select(o => o.text).ToList())))
				.Concat(Lines<TMP_Dropdown>(root, d => d is TMP_MultiDropdown m
					? "options " + (m.values.Count == 0 ? "none" : string.Join(", ", m.values.Select(v => v + " \"" + m.options[v].text + "\"")))
					: Option(d.value, d.options.Select(o => o.text).ToList()))).ToList();
			if (lines.Count == 0) continue;
			output.WriteLine("[" + root.name + "]");
			foreach (var line in lines) output.WriteLine("  " + line);
		}
		var units = BoardLogic.Instance?.GetUnits();
		if (units == null || units.Count == 0) return;
		output.WriteLine("[board]");
		foreach (var u in units) output.WriteLine($"  {u.GetX()},{u.GetY()}: {u.GetUnitType()} side {u.GetPlayer()} health {u.GetHealth()}");
	}

	static IEnumerable<string> Lines<T>(GameObject root, Func<T, string> text) where T : Component
		=> root.GetComponentsInChildren<T>().Select(c => (c, text: text(c))).Where(x => !string.IsNullOrEmpty(x.text))
			.Select(x => PathOf(x.c.transform) + ": " + x.text.Replace("\n", " / "));

	static string Option(int value, List<string> options) => options.Count == 0 ? "no options" : "option " + value + " \"" + options[value] + "\"";

	/// <summary>The path from the scene root, as Find reads it: "Name#n" for the n-th of same-named siblings.</summary>
	static string PathOf(Transform t)
	{
		var same = Children(t.parent).Where(s => s != null && s.name == t.name).ToList();
		var name = same.Count > 1 ? t.name + "#" + (same.IndexOf(t) + 1) : t.name;
		return t.parent == null ? name : PathOf(t.parent) + "/" + name;
	}
}
