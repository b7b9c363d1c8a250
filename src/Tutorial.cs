/*
 * Runs a fixed list of tutorials one at a time, starting or resuming them from the team document,
 * and gates button, board and tile input while a stage runs. One static instance holds the
 * tutorials, the active one, and the shared whitelist and blacklist state that stages edit through
 * Lock and Unlock and that the Validate methods read. A tutorial's stages run in list order:
 * RealStart sets up overlays and unlocks, RealUpdate runs each frame, End hides overlays and
 * clears every list, then Advance records progress and starts the next stage or completes.
 * Completion is sent through Commands and reported back to OnComplete, which clears the active
 * tutorial.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Tile = UnityEngine.Vector2Int;

public class Tutorial
{
	public abstract class ITutorial
	{
		protected int _currentStage;

		protected List<ITutorialStage> _stages = new List<ITutorialStage>();

		public abstract string GetName();

		public abstract bool ShouldStart();

		public bool IsCompleted()
		{
			// Looks up this tutorial's name in the team document's completed object, so a tutorial
			// with no entry counts as not completed.
			return Utils.JSONGet(BoardLogic.TeamDoc["tutorial"]["completed"] as JObject, GetName(), defaultValue: false);
		}

		public void Resume(string resumePoint)
		{
			// Picks the first stage whose resume point matches, falling back to stage 0 when none
			// does; for example, resume points "", "A", "" with input "A" select stage 1.
			_currentStage = 0;
			for (int i = 0; i < _stages.Count; i++)
			{
				if (_stages[i].GetResumePoint() == resumePoint)
				{
					_currentStage = i;
					break;
				}
			}
			// The stage's Resume hook runs before RealStart, so it can restore state before
			// unlocks and overlays are applied.
			_stages[_currentStage].Resume();
			_stages[_currentStage].RealStart();
		}

		public void SetCurrentStage(string stage)
		{
			// Selects by stage name, with stage 0 as the fallback, and neither ends nor starts any
			// stage.
			_currentStage = 0;
			for (int i = 0; i < _stages.Count; i++)
			{
				if (_stages[i].GetName() == stage)
				{
					_currentStage = i;
					break;
				}
			}
		}

		protected void AddStage(ITutorialStage stage, string name, string resumePoint = "")
		{
			// The order of AddStage calls is the order Advance walks the stages.
			stage._tutorial = this;
			stage._name = name;
			stage._resumePoint = resumePoint;
			_stages.Add(stage);
		}

		public ITutorialStage GetCurrentStage()
		{
			return _stages[_currentStage];
		}

		public void Advance()
		{
			// The stage being left is ended first, and its name, index and resume point are what
			// gets recorded, because the index is incremented only afterwards.
			GetCurrentStage().End();
			if (_currentStage + 1 < _stages.Count)
			{
				Commands.AdvanceTutorialStage(GetName(), GetCurrentStage().GetName(), _currentStage, GetCurrentStage().GetResumePoint());
				_currentStage++;
				GetCurrentStage().RealStart();
			}
			else
			{
				Complete();
			}
		}

		public void Complete()
		{
			// Does not end the current stage itself; Advance and SkipTutorial call End before
			// this.
			Commands.CompleteTutorial(GetName());
			Instance.OnComplete(this);
		}
	}

	public abstract class ITutorialStage
	{
		public string _name;

		public string _resumePoint;

		public ITutorial _tutorial;

		public abstract void Start();

		public abstract void Update();

		public string GetResumePoint()
		{
			return _resumePoint;
		}

		public string GetName()
		{
			return _name;
		}

		public void RealStart()
		{
			ScreenManager.Instance.TutorialOverlays.MatchTutorialCanvas();
			// Start runs before the unlock calls, so whitelist entries a stage adds in Start
			// decide whether Unlock adds to the whitelist or removes from the blacklist.
			Start();
			UnlockPauseMenu();
			UnlockHeader();
			UnlockDialogue();
			ScreenManager.Instance.TutorialOverlays.Apply();
		}

		public void RealUpdate()
		{
			// The overlay is hidden while a popup, the HUD pause menu or the campaign mission
			// intro is showing; the stage's Update still runs.
			bool hideOverlay = ScreenManager.Instance.PopupScreen.IsVisible();
			hideOverlay = hideOverlay || (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HUDScreen && ScreenManager.Instance.HUDScreen.IsPauseMenuVisible());
			hideOverlay = hideOverlay || (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CampaignScreen && ScreenManager.Instance.CampaignScreen.IsMissionIntroVisible());
			ScreenManager.Instance.TutorialOverlays.gameObject.SetActive(!hideOverlay);
			Update();
		}

		public virtual void End()
		{
			ScreenManager.Instance.TutorialOverlays.Hide();
			// Clears lock state shared by all stages, so the next stage starts unrestricted until
			// its own Start sets rules.
			Instance.ClearLockedLists();
		}

		public virtual void Resume()
		{
		}

		protected void Unlock(object obj)
		{
			// A non-empty whitelist means whitelist mode, where unlocking adds the object;
			// otherwise unlocking removes it from the blacklist. Lock mirrors this.
			if (Instance.Whitelist.Count > 0)
			{
				Instance.Whitelist.Add(obj);
			}
			else
			{
				Instance.Blacklist.Remove(obj);
			}
		}

		protected void Lock(object obj)
		{
			if (Instance.Whitelist.Count > 0)
			{
				Instance.Whitelist.Remove(obj);
			}
			else
			{
				Instance.Blacklist.Add(obj);
			}
		}

		protected void UnlockPauseMenu()
		{
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseButton"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/bg"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/CloseButton"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/ResumeButton"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/Panel"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/MusicSwitch2/bg"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/SFXSwitch2/bg"));
			// Restart and Surrender stay blocked in both modes: removed from a whitelist, or added
			// to the blacklist.
			Lock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/RestartButton"));
			Lock(ScreenManager.Instance.HUDScreen.GetButton("PauseScreen/SurrenderButton"));
			Unlock(ScreenManager.Instance.HUDScreen.GetButton("DangerZone"));
		}

		protected void UnlockDialogue()
		{
			DialogueScreen dialogueScreen = ScreenManager.Instance.DialogueScreen;
			Unlock(dialogueScreen.GetButton());
			Unlock(dialogueScreen.GetSkipButton());
		}

		protected void UnlockCampaignButtons()
		{
			CampaignScreen campaignScreen = ScreenManager.Instance.CampaignScreen;
			Unlock(campaignScreen.GetPlayButton());
			Unlock(campaignScreen.GetPlayerButton());
			Unlock(campaignScreen.GetMissionInfoButton());
			Unlock(campaignScreen.GetMissionInfoCloseButton());
		}

		protected void UnlockHeader()
		{
			Header header = ScreenManager.Instance.Header;
			Unlock(header.Regular.gameObject);
			Unlock(header.EnergyPoints.gameObject);
			Unlock(header.SkillPoints.gameObject);
			// Header unlocking also unlocks the popup buttons.
			UnlockPopup();
		}

		protected void UnlockPopup()
		{
			PopupScreen popupScreen = ScreenManager.Instance.PopupScreen;
			Unlock(popupScreen.GetBGButton());
			Unlock(popupScreen.GetYesButton());
			Unlock(popupScreen.GetNoButton());
			Unlock(popupScreen.GetPanel());
			Unlock(popupScreen.GetCloseButton());
		}
	}

	/// <summary>
	/// The constructor's registration order sets which tutorial CheckStartNewTutorial picks first.
	/// </summary>
	public static Tutorial Instance = new Tutorial();

	private ITutorial _activeTutorial;

	private List<ITutorial> _tutorials = new List<ITutorial>();

	public List<object> Whitelist = new List<object>();

	public List<object> Blacklist = new List<object>();

	public List<Tile> TileWhitelist = new List<Tile>();

	public List<Tile> TileBlacklist = new List<Tile>();

	private bool _clicksOnBoardWhitelisted;

	private bool _clicksOnBoardBlacklisted;

	public bool PauseButtonLock;

	public Tutorial()
	{
		AddTutorial(new FTUE());
		AddTutorial(new Myconi());
		AddTutorial(new Crystal());
		AddTutorial(new CrystalAndTalent());
		AddTutorial(new SwordSkill());
		AddTutorial(new StonesUnlocked());
		AddTutorial(new Talent2());
		AddTutorial(new FastTiles());
		AddTutorial(new UnlockTreant());
		AddTutorial(new PassiveIncome());
		AddTutorial(new SlowTile());
		AddTutorial(new DefendM18());
		AddTutorial(new RuneOfPower());
		AddTutorial(new DamageTile());
		AddTutorial(new HealingRune());
		AddTutorial(new DefenseRune());
		AddTutorial(new UnlockEyeMage());
		AddTutorial(new EndNormalCampaign());
	}

	public void ClearLockedLists()
	{
		Whitelist.Clear();
		Blacklist.Clear();
		TileWhitelist.Clear();
		TileBlacklist.Clear();
		_clicksOnBoardWhitelisted = false;
		_clicksOnBoardBlacklisted = false;
	}

	public void WhitelistClicksOnBoard()
	{
		_clicksOnBoardWhitelisted = true;
		// Adding the board object also puts Unlock and Lock into whitelist mode if the whitelist
		// was empty.
		Whitelist.Add(ScreenManager.Instance.HUDScreen.GetTouchableBoard());
	}

	public void BlacklistClicksOnBoard()
	{
		_clicksOnBoardBlacklisted = true;
	}

	public bool IsBoardClickable()
	{
		// With any whitelisted object, the board must be whitelisted explicitly; a blacklist flag
		// blocks it in either case.
		if (Whitelist.Count > 0 && !_clicksOnBoardWhitelisted)
		{
			return false;
		}
		if (_clicksOnBoardBlacklisted)
		{
			return false;
		}
		return true;
	}

	public bool ValidateTileClick(int x, int y)
	{
		if (!IsBoardClickable())
		{
			return false;
		}
		Tile tile = new Tile(x, y);
		// A non-empty tile whitelist allows only listed tiles: with {(2,3)}, clicking (2,3) passes
		// and (1,1) fails. Otherwise every tile except blacklisted ones passes.
		if (TileWhitelist.Count > 0)
		{
			return TileWhitelist.Contains(tile);
		}
		return !TileBlacklist.Contains(tile);
	}

	public bool ValidateButtonClick(object button)
	{
		// When set, every button passes regardless of the lists.
		if (PauseButtonLock)
		{
			return true;
		}
		if (Whitelist.Count > 0)
		{
			return Whitelist.Contains(button);
		}
		return !Blacklist.Contains(button);
	}

	private void AddTutorial(ITutorial tutorial)
	{
		_tutorials.Add(tutorial);
	}

	public bool EventGameStart()
	{
		// Returns false when there is no active object, its stage is empty, or no uncompleted
		// tutorial has that id; true only after resuming one.
		if (!(BoardLogic.TeamDoc["tutorial"]["active"] is JObject active))
		{
			return false;
		}
		string name = (string)active["id"];
		string resumePoint = (string)active["stage"];
		if (resumePoint == "")
		{
			return false;
		}
		for (int i = 0; i < _tutorials.Count; i++)
		{
			if (!_tutorials[i].IsCompleted() && _tutorials[i].GetName() == name)
			{
				_activeTutorial = _tutorials[i];
				_activeTutorial.Resume(resumePoint);
				return true;
			}
		}
		return false;
	}

	public void Update()
	{
		if (_activeTutorial != null)
		{
			_activeTutorial.GetCurrentStage().RealUpdate();
		}
	}

	public void CheckStartNewTutorial()
	{
		// Only when nothing is active, the first uncompleted tutorial whose ShouldStart is true
		// starts at its current stage.
		if (_activeTutorial == null)
		{
			for (int i = 0; i < _tutorials.Count; i++)
			{
				if (!_tutorials[i].IsCompleted() && _tutorials[i].ShouldStart())
				{
					_activeTutorial = _tutorials[i];
					Commands.StartTutorial(_activeTutorial.GetName(), _activeTutorial.GetCurrentStage().GetName(), _activeTutorial.GetCurrentStage().GetResumePoint());
					_activeTutorial.GetCurrentStage().RealStart();
					break;
				}
			}
		}
	}

	public void SkipTutorial()
	{
		if (_activeTutorial != null)
		{
			// Ending first hides overlays and clears the lock lists, which Complete does not do.
			_activeTutorial.GetCurrentStage().End();
			_activeTutorial.Complete();
		}
	}

	public void DebugSkipAll()
	{
		for (int i = 0; i < _tutorials.Count; i++)
		{
			// Only records completion; the active tutorial and its stage are left running.
			Commands.CompleteTutorial(_tutorials[i].GetName());
		}
	}

	public void OnComplete(ITutorial tutorial)
	{
		// Clears the active slot only for the active tutorial, then refreshes the top screen's
		// home button pip and the home screen when shown.
		if (tutorial == _activeTutorial)
		{
			_activeTutorial = null;
		}
		HomeButton homeButton = UnityInterface.FindChild<HomeButton>(ScreenManager.Instance.GetTopScreen().gameObject, "HomeButton");
		if (homeButton != null)
		{
			homeButton.RefreshPip();
		}
		if (ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.HomeScreen)
		{
			ScreenManager.Instance.HomeScreen.OnRefresh();
		}
	}

	public ITutorial GetActiveTutorial()
	{
		return _activeTutorial;
	}

	public void Cancel()
	{
	}

	public void Register(ITutorial tutorial)
	{
		// Tutorials registered here come after the constructor's list, so they are checked last.
		_tutorials.Add(tutorial);
	}
}
