using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class DataTests : GameTest
{
	/// <summary>BoardLogic loads the data as GameBoard.Awake does; every scheduled mission loads on the board.</summary>
	[Fact]
	public void EveryScheduledMissionLoadsOnTheBoard()
	{
		Boot();
		foreach (string campaign in new[] { "normal", "hard" })
			foreach (string mission in Campaign.GetMissions(campaign)) {
				ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, new JObject { ["mode"] = "debug", ["mission"] = mission });
				Frames(10);
				Assert.True(BoardLogic.Instance.IsInGameplay(), mission);
				Assert.Contains(BoardLogic.Instance.GetUnits(), u => u.GetPlayer() == 1);
				Assert.Contains(BoardLogic.Instance.GetUnits(), u => u.GetPlayer() != 1);
				ScreenManager.Instance.Pop(null);
				Frames(2);
			}
		Assert.DoesNotContain("[Exception]", Log.ToString());
		Assert.DoesNotContain("[Error]", Log.ToString());
	}

	/// <summary>Attack range is in tiles, as the unit detail shows it and the AI's approach goal counts it: the adventurer's detail reads how far its attack tiles reach past its moves.</summary>
	[Fact]
	public void UnitDetailShowsTheRangeItsAttackTilesReach()
	{
		Boot();
		Run("wait 5", "tap 2 0");
		var avatar = BoardLogic.Instance.GetSelectedUnit();
		int reach = avatar.AttackTiles.Max(a => avatar.MoveTiles.Min(m => Math.Abs(a.x - m.x) + Math.Abs(a.y - m.y)));
		Assert.Equal(reach.ToString(), Program.Find("HUDScreen/UnitDetail/Range").GetComponent<TMPro.TextMeshProUGUI>().text);
	}
}
