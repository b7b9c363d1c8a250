/*
 * Runs a bottom panel that lists the team's units as pooled cards and slides between ClosedY and
 * OpenY with an ease that Update applies each frame. Show rebuilds the list and opens the panel.
 * Picking a card plays a sound, passes its id to the caller's callback and closes the panel, while
 * cancel passes null. The close button is turned on only once opening finishes and off as soon as
 * Hide starts, and IsOpen reads it as the open state. Init must run before Show.
 */
using Newtonsoft.Json.Linq;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UnitsSpawner : MonoBehaviour
{
	public float ClosedY = -640.0f;
	public float OpenY;
	public float OpenTime = 0.5f;
	public float CloseTime = 0.2f;
	public GameObject UnitWidgetPrefab;
	public Image DarkBackground;

	private GameObject _unitGrid;
	private RectTransform _transform;
	private ScrollRect _scroller;
	private TextMeshProUGUI _spawnPoints;
	private UIWidgetPool _pool;
	private Button _closeButton;
	private Image _spwanButtonGlow;

	private Utils.Ease _ease;
	private bool _animating;

	private UnitWidget _golem;
	
	public delegate void UnitSelectedCallback(string unitId);
	private UnitSelectedCallback _cb;

	/// <summary>
	/// Repeat calls do nothing once _transform is set.
	/// </summary>
	public void Init()
	{
		if (_transform == null)
		{
			_transform = GetComponent<RectTransform>();
			_pool = new UIWidgetPool(UnitWidgetPrefab, 32);
			_spawnPoints = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "MySpawnPoints/Player1SpawnPoints");
			_scroller = UnityInterface.FindChild<ScrollRect>(gameObject, "Scroller");
			_closeButton = UnityInterface.FindChild<Button>(gameObject, "CloseButton");
			_unitGrid = (GameObject)UnityInterface.FindChild(gameObject, "Scroller/Viewport/UnitsGrid");
			_spwanButtonGlow = UnityInterface.FindChild<Image>(gameObject, "SpawnButton/glow");
		}
	}


	void Update()
	{
		if (_animating)
		{
			_transform.anchoredPosition = new Vector2(0, _ease.EaseIn());
		}

		// While any tutorial is active the list cannot be scrolled.
		bool tutorial = (Tutorial.Instance.GetActiveTutorial() != null);
		
		_scroller.enabled = !tutorial;
		
		// Get latest golem status
		if (_scroller.gameObject.activeSelf && _golem != null)
		{
			// Refreshes the golem card's countdown each frame while the list is visible.
			_golem.RefreshGolem();
		}
	}


	public bool IsOpen()
	{
		return _closeButton.gameObject.activeSelf;
	}


	public void Show(UnitSelectedCallback callback)
	{
		// The background and then the panel are moved last, so the panel draws above the darkened
		// backdrop.
		DarkBackground.transform.SetAsLastSibling();
		transform.SetAsLastSibling();

		Refresh(callback);

		_scroller.gameObject.SetActive(true);

		_animating = true;
		_ease = new Utils.Ease(ClosedY, OpenY, OpenTime, OnShowComplete);

		_spwanButtonGlow.gameObject.SetActive(false);

		DarkBackground.gameObject.SetActive(true);
	}


	public void Hide(bool instant = false)
	{
		_closeButton.gameObject.SetActive(false);

		DarkBackground.gameObject.SetActive(false);

		// An instant hide skips the ease and snaps to ClosedY at once.
		if (instant)
		{
			OnHideComplete();
			return;
		}

		_animating = true;
		_ease = new Utils.Ease(OpenY, ClosedY, CloseTime, OnHideComplete);
	}


	private void OnShowComplete()
	{
		_animating = false;

		_closeButton.gameObject.SetActive(true);

		// Sets the final position exactly, whatever the last eased frame produced.
		_transform.anchoredPosition = new Vector2(0, OpenY);
	}


	private void OnHideComplete()
	{
		_animating = false;

		_scroller.gameObject.SetActive(false);

		_transform.anchoredPosition = new Vector2(0, ClosedY);
	}


	private void Refresh(UnitSelectedCallback callback)
	{
		_cb = callback;
		_golem = null;

		_spawnPoints.SetText(BoardLogic.Instance.GetSpawnPoints(BoardLogic.TeamColor.PLAYER1).ToString());

		// Return Child Units and not BG Widget (used for ScrollRect snapping)
		for (int i = 0; i < _unitGrid.transform.childCount; )
		{
			// i advances only past children without a UnitWidget, such as the background kept for
			// snapping; each returned card is expected to leave the grid, so the next child moves
			// into slot i.
			Transform child = _unitGrid.transform.GetChild(i);
			if (child.GetComponent<UnitWidget>() != null)
			{
				_pool.Return(child.gameObject);
			}
			else
			{
				i++;
			}
		}

		_scroller.horizontalNormalizedPosition = 0;
		
		JObject unitsDoc = (JObject) (BoardLogic.TeamDoc["units"]);
		JObject unitsTuning = BoardLogic.UnitsTuning["Units"] as JObject;
		foreach (var pair in unitsDoc)
		{
			// Builds one card per unit in the team document, read from that unit's tuning entry;
			// maxdmg falls back to mindmg, and armor falls back to 0.
			JObject unitTuning = unitsTuning[pair.Key] as JObject;
			int move = (int) unitTuning["move"];
			int attack = (int) unitTuning["attack"];
			int minDamage = (int) unitTuning["mindmg"];
			int maxHealth = (int) unitTuning["health"];
			int armor = Utils.JSONGet(unitTuning, "armor", 0);
			string prefabName = (string) unitTuning["prefab"];
			int spawnCost = (int) unitTuning["spawn"];
			int maxDamage = Utils.JSONGet(unitTuning, "maxdmg", minDamage);
			int hiddenDelay = Utils.JSONGet(unitTuning, "spawn", 2);

			string skillName = "";
			string skillIcon = "";

			// Units without a skill entry pass empty strings, which the card treats as having no
			// skill.
			if (unitTuning["skill"] != null)
			{
				JToken ui = unitTuning["skill"]["ui"];
				skillName = (string) ui["name"];
				skillIcon = (string) ui["icon"];
			}

			int level = (int) pair.Value["level"];
			string unitIcon = Utils.JSONGet(unitTuning, "icon", "");

			UnitWidget widget = _pool.Borrow(_unitGrid).GetComponent<UnitWidget>();
			widget.SetUnit(OnUnitSelected, pair.Key, spawnCost, skillName, skillIcon, minDamage, maxDamage, maxHealth, move, attack, armor, level, hiddenDelay, unitIcon);
			// Only the unit keyed "Golem" is tracked for the per-frame countdown.
			if (pair.Key == "Golem")
			{
				_golem = widget;
			}
		}
	}
	
	
	/// <summary>
	/// Returns the first card whose unit type matches, or null when none is listed.
	/// </summary>
	public GameObject GetUnitButton(string unitId)
	{
		int count = _unitGrid.transform.childCount;
		for (int i = 0; i < count; i++)
		{
			UnitWidget widget = _unitGrid.transform.GetChild(i).GetComponent<UnitWidget>();
			if (widget != null && widget.GetUnitType() == unitId)
			{
				return widget.gameObject;
			}
		}
		return null;
	}
	

	private void OnUnitSelected(string unitId)
	{
		ScreenManager.Audio.gameplaySFX.hudSFX.summonSelectunit.Play();

		// The callback runs before Hide, while the panel is still marked open.
		_cb?.Invoke(unitId);
		Hide();
	}

	
	public void OnCancel()
	{
		_cb?.Invoke(null);
		Hide();
	}
}
