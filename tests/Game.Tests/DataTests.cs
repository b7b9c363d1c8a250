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
}
