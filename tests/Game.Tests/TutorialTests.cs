using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class TutorialTests : GameTest
{
	readonly ITestOutputHelper _out;
	public TutorialTests(ITestOutputHelper o) { _out = o; }

	string Stack() => ScreenManager.Instance == null ? "" : string.Join(",", ((System.Collections.Generic.Stack<UIScreen>)typeof(ScreenManager).GetField("_stack", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(ScreenManager.Instance)).Select(s => s.name));
	string Units() => BoardLogic.Instance == null ? "" : string.Join(" ", BoardLogic.Instance.GetUnits().Select(u => u.GetUnitType() + "@" + u.GetX() + "," + u.GetY() + " p" + u.GetPlayer() + " h" + u.GetHealth() + " m" + u.GetMovesLeft() + " a" + u.GetAttacksLeft()));
	List<string> _rec = new List<string>();
	void Do(string c)
	{
		_rec.Add(c);
		var s = Run(c);
		_out.WriteLine(string.Join("\n", s.Split('\n').Where(l => !l.StartsWith("[Helios]") && !l.StartsWith("[FMOD]") && !l.Contains("UnitHUDPrefab"))));
		_out.WriteLine("   :: " + Stack() + " | tut=" + Tutorial.Instance.GetActiveTutorial()?.GetName() + "/" + Tutorial.Instance.GetActiveTutorial()?.GetCurrentStage().GetName() + " | " + (BoardLogic.Instance != null && BoardLogic.Instance.IsInGameplay() ? "cur" + BoardLogic.Instance.GetCurrentPlayer() + " " + Units() : ""));
	}
	static int Dist(Unit a, int x, int y) { int dx = System.Math.Abs(a.GetX() - x), dy = System.Math.Abs(a.GetY() - y); return (dx + dy) * 10 + System.Math.Max(dx, dy); }
	void Auto(int turns)
	{
		var bl = BoardLogic.Instance;
		for (int t = 0; t < turns && bl.IsInGameplay() && ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HUDScreen; t++) {
			foreach (var u in bl.GetUnits().Where(u => u.GetPlayer() == 1).ToList()) {
				if (u.GetHealth() <= 0 || u.GetIsDone() || !bl.GetUnits().Contains(u)) continue;
				Do($"tap {u.GetX()} {u.GetY()}");
				u.FloodFill(true);
				var at = u.AttackTiles.FirstOrDefault(a => bl.GetUnitAtTile(a.x, a.y) is Unit e && e.GetPlayer() == 2);
				if (at != null) { Do($"tap {at.x} {at.y}"); Do("wait 70"); continue; }
				var enemies = bl.GetUnits().Where(e => e.GetPlayer() == 2).ToList();
				if (enemies.Count == 0) break;
				int Score(int x, int y) => enemies.Min(e => Dist(e, x, y));
				var best = u.MoveTiles.Where(m => bl.GetUnitAtTile(m.x, m.y) == null).OrderBy(m => Score(m.x, m.y)).FirstOrDefault();
				if (u.MoveTiles.Count > 0 && Score(best.x, best.y) < Score(u.GetX(), u.GetY())) { Do($"tap {best.x} {best.y}"); Do("wait 20"); }
			}
			if (!bl.IsInGameplay() || ScreenManager.Instance.GetTopScreen() != ScreenManager.Instance.HUDScreen) break;
			Do("call HUDScreen.OnEndTurnButton");
			if (ScreenManager.Instance.PopupScreen.IsVisible()) Do("call PopupScreen.OnAcceptDialog");
			for (int i = 0; i < 20 && bl.IsInGameplay() && bl.GetCurrentPlayer() != 1; i++) Do("wait 15");
		}
	}

	[Fact]
	public void Scratch()
	{
		var start = System.Environment.GetEnvironmentVariable("TUT_START");
		if (!string.IsNullOrEmpty(start)) { Directory.CreateDirectory(Path.Combine(DataPath, "sky")); File.Copy(start, TeamPath); }
		Utils.sRandRand = new System.Random(7);
		Boot(consent: false);
		foreach (var c in File.ReadAllLines("/tmp/tut/cmds.txt")) {
			if (c.StartsWith("auto")) Auto(int.Parse(c.Split(' ')[1]));
			else if (c.StartsWith("pass")) { var st = Tutorial.Instance.GetActiveTutorial()?.GetCurrentStage(); for (int t = 0; t < int.Parse(c.Split(' ')[1]) && Tutorial.Instance.GetActiveTutorial()?.GetCurrentStage() == st; t++) { Do("call HUDScreen.OnEndTurnButton"); if (ScreenManager.Instance.PopupScreen.IsVisible()) Do("call PopupScreen.OnAcceptDialog"); Do("wait 90"); } }
			else if (c == "dlg") { for (int i = 0; i < 20 && ScreenManager.Instance.DialogueScreen.IsVisible(); i++) { Do("call DialogueScreen.OnButton"); Do("wait 2"); } }
			else Do(c);
		}
		File.WriteAllLines("/tmp/tut/rec.txt", _rec);
		File.Copy(TeamPath, "/tmp/tut/out-team.json", true);
	}
}
