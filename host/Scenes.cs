using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part of the start: what the editor-made scenes hold (their roots, in the order the
/// game needs), the settings of the placeholder rules, and the clip events the game's code names.
/// Everything else is filled by the placeholder rules of the engine stand-in.
/// </summary>
public static class Scenes
{
	public const string Boot = "boot";
	public const string Frontend = "Frontend";
	public const string Editor = "Editor";

	static readonly Type[] Inactive = {
		typeof(UIScreen), typeof(PopupScreen), typeof(DialogueScreen), typeof(TutorialOverlays), typeof(TutorialLocked),
		typeof(LevelUp), typeof(UnitUnlock), typeof(ItemUnlock), typeof(EnterName), typeof(Header), typeof(UnitsSpawner),
	};

	public static void Register()
	{
		Engine.StartsInactive = t => Array.Exists(Inactive, i => i.IsAssignableFrom(t));
		Placeholders.SetPlainSubtype(typeof(Collider), typeof(BoxCollider));
		Placeholders.SetPlainSubtype(typeof(Renderer), typeof(MeshRenderer));
		Placeholders.SetPlainSubtype(typeof(Graphic), typeof(Image));
		Placeholders.SetPlainSubtype(typeof(TMP_Text), typeof(TextMeshProUGUI));
		Animator.ClipEvents["mission_victory"] = new[] { "OnProgressBar" };
		Animator.ClipEvents["level_up"] = new[] { "OnSkillPoint", "OnAnimDone" };
		Animator.ClipEvents["stone_break"] = new[] { "PlayAudio1", "PlayAudio2", "OnAnimDone" };
		Animator.ClipEvents["skill_node_unlock"] = new[] { "OnAnimDone" };

		SceneManager.RegisterScene(Boot, BuildBoot);
		SceneManager.RegisterScene(Frontend, BuildFrontend);
		SceneManager.RegisterScene(Editor, BuildEditor);
	}

	static GameObject Root(string name, bool active, params Type[] components)
	{
		var go = new GameObject(name, components);
		go.SetActive(active);
		return go;
	}

	static void BuildBoot()
	{
		var gdpr = Root("GDPR", true, typeof(GDPR));
		var loading = new GameObject("Loading", typeof(LoadingAnimation));
		loading.transform.SetParent(gdpr.transform);
		loading.GetComponent<LoadingAnimation>().enabled = false;
		// The consent panel: its button, with its label and OnButtonSoundsGood as its listener.
		var panel = new GameObject("Panel");
		panel.transform.SetParent(gdpr.transform);
		gdpr.GetComponent<GDPR>().Panel = panel;
		var button = new GameObject("Button", typeof(Button));
		button.transform.SetParent(panel.transform);
		button.GetComponent<Button>().onClick.AddListener(gdpr.GetComponent<GDPR>().OnButtonSoundsGood);
		var label = new GameObject("Text", typeof(TextMeshProUGUI));
		label.transform.SetParent(button.transform);
		label.GetComponent<TextMeshProUGUI>().text = "Sounds good";
		MainCamera();
	}

	static void BuildFrontend()
	{
		Root("ScreenManager", true, typeof(ScreenManager));
		Board();
		Root("EventSystem", true, typeof(EventSystem));
		foreach (var t in new[] { typeof(HomeScreen), typeof(CampaignScreen), typeof(DebugMissionScreen), typeof(HUDScreen),
			typeof(MissionVictoryScreen), typeof(MissionDefeatScreen), typeof(SkillTreeScreen), typeof(UnitScreen),
			typeof(UnitListScreen), typeof(PlayerScreen), typeof(EquipmentScreen), typeof(CratesScreen), typeof(RewardScreen),
			typeof(PassiveIncomeScreen), typeof(StoneBreakScreen), typeof(PopupScreen), typeof(DialogueScreen),
			typeof(TutorialOverlays), typeof(LevelUp), typeof(UnitUnlock), typeof(ItemUnlock), typeof(EnterName) })
		{
			var screen = Root(t.Name, false, t, typeof(CanvasScaler));
			if (t == typeof(CampaignScreen)) MissionNodes(screen);
			// The item grids' "none" cells are plain cells, not item widgets (EquipmentScreen.Clear keeps them).
			if (t == typeof(EquipmentScreen))
				foreach (var grid in new[] { "noscroll", "scroll/Viewport/Content" })
					new GameObject("EquipNone") { IsPlaceholder = false }.transform.SetParent(screen.transform.Find(grid), false);
			// The stone's open clip is the controller's default state.
			if (t == typeof(StoneBreakScreen)) screen.AddComponent<Animator>().DefaultState = "stone_break";
		}
		Root("PlayerAvatar", true, typeof(PlayerAvatar));
		Root("Header", false, typeof(Header));
		var debugMenu = Root("DebugMenu", false, typeof(DebugMenu));
		var graphics = new GameObject("GraphicsSettings", typeof(QualitySettingsButtonListCreator), typeof(GraphicsQualityDebugUIComponent));
		graphics.transform.SetParent(debugMenu.transform);
		debugMenu.GetComponent<DebugMenu>().GraphicsSettings = graphics;
		Root("CrashHandler", true, typeof(CrashHandler));
		Root("QualitySettingsManager", true, typeof(QualitySettingsManager)).GetComponent<QualitySettingsManager>().DefaultRules = QualityRules();
		var cam = MainCamera(typeof(DortelorPostProcess), typeof(OutlineWidthSetter), typeof(RTT));
		// ScreenshotCapture hides the 3D camera it is given, so it gets one of its own.
		var camera3D = new GameObject("Camera3D", typeof(Camera));
		camera3D.transform.SetParent(cam.transform, false);
		var capture = cam.AddComponent<ScreenshotCapture>();
		typeof(ScreenshotCapture).GetField("Camera3D", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
			.SetValue(capture, camera3D.GetComponent<Camera>());
	}

	/// <summary>
	/// The editor-made quality assets: a default rule set whose catch-all rule (no match entries)
	/// lists two profiles, the first a child of the second.
	/// </summary>
	static QualitySettingsMatchRuleSet QualityRules()
	{
		var standard = ScriptableObject.CreateInstance<QualitySettingsProfile>();
		standard.name = "Standard";
		standard.BaseQualityTier = QualitySettingsProfile.QualityTier.High;
		standard.QualitySettings.Add(new QualitySettingsProfile.QualitySetting { Setting = QualitySettingsProfile.SettingType.ShadowsEnabled, Value = "true" });
		standard.QualitySettings.Add(new QualitySettingsProfile.QualitySetting { Setting = QualitySettingsProfile.SettingType.ShadowNumCascades, Value = "2" });
		var saver = ScriptableObject.CreateInstance<QualitySettingsProfile>();
		saver.name = "Battery Saver";
		saver.ParentProfile = standard;
		saver.BaseQualityTier = QualitySettingsProfile.QualityTier.Low;
		saver.QualitySettings.Add(new QualitySettingsProfile.QualitySetting { Setting = QualitySettingsProfile.SettingType.ScreenResolution, Value = "720" });
		saver.QualitySettings.Add(new QualitySettingsProfile.QualitySetting { Setting = QualitySettingsProfile.SettingType.ShadowsEnabled, Value = "false" });
		var rule = new QualitySettingsMatchRule { Name = "Any device" };
		rule.QualityProfiles.Add(saver);
		rule.QualityProfiles.Add(standard);
		var rules = ScriptableObject.CreateInstance<QualitySettingsMatchRuleSet>();
		rules.name = "DefaultRules";
		rules.RulesInOrder.Add(rule);
		return rules;
	}

	static void BuildEditor()
	{
		Root("ScreenManager", true, typeof(ScreenManager));
		Board();
		Root("EventSystem", true, typeof(EventSystem));
		Root("HUDScreen", false, typeof(HUDScreen), typeof(CanvasScaler));
		var editor = Root("EditorHUD", true, typeof(EditorHUD), typeof(CanvasScaler)).GetComponent<EditorHUD>();
		// The mode options in the order OnTerrainButtonClick switches on, which is their listener;
		// the unit's player in the order OnClick maps to player ids.
		editor.ModeSelect = Dropdown(editor, "ModeSelect", "Terrain", "Units", "Player spawn", "Unit spawns", "Start spawns", "AI spawns");
		editor.ModeSelect.onValueChanged.AddListener(_ => editor.OnTerrainButtonClick());
		editor.UnitPlayerSelect = Dropdown(editor, "UnitPlayerSelect", "AI", "Player", "Neutral");
		Root("EditorHUDClick", true, typeof(EditorHUDClick));
		Root("DebugMenu", false, typeof(DebugMenu));
		MainCamera();
	}

	static TMP_Dropdown Dropdown(Component parent, string name, params string[] options)
	{
		var dropdown = new GameObject(name, typeof(TMP_Dropdown)).GetComponent<TMP_Dropdown>();
		dropdown.transform.SetParent(parent.transform);
		dropdown.AddOptions(options.ToList());
		return dropdown;
	}

	/// <summary>The board: a box collider the size of the 5x7 grid, one unit a tile (x along +Z, y along -X).</summary>
	static void Board()
	{
		var board = Root("GameBoard", true, typeof(GameBoard), typeof(BoxCollider));
		board.GetComponent<BoxCollider>().size = new Vector3(7, 0.1f, 5);
	}

	/// <summary>Looks straight down on the board.</summary>
	static GameObject MainCamera(params Type[] scripts)
	{
		var cam = Root("Main Camera", true, new[] { typeof(Camera) }.Concat(scripts).ToArray());
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 20, 0);
		cam.transform.rotation = Quaternion.Euler(90, 0, 0);
		cam.GetComponent<Camera>().orthographicSize = 7;
		return cam;
	}

	/// <summary>One MissionSelectionNode child of the map per scheduled mission of the normal campaign.</summary>
	static void MissionNodes(GameObject campaignScreen)
	{
		var campaign = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "JSON", "campaign.json")));
		int count = ((JArray)campaign["Campaign"]["normal"]["schedule"]).Count;
		var missions = campaignScreen.transform.Find("Scroll/Viewport/map/missions");
		for (int i = 0; i < count; i++)
			new GameObject("Node" + i, typeof(MissionSelectionNode)).transform.SetParent(missions, false);
	}
}
