/*
 * Shows a tooltip for one skill tree node, filled from that node's tuning entry and the player's
 * progress. SetNode moves the highlight to the new node and looks up the child widgets on its
 * first call. It then sets the title, the two tier descriptions, the lock notes, colours, icons
 * and the unlock button from the node's unlocked tier and the player level. Last, it places the
 * panel above or below the node and starts ShowArrow, which runs a frame later to show the
 * matching arrow and put the close button on the panel corner. OnUnlock passes the current node to
 * the callback given to SetNode, and Hide closes the tooltip and clears the highlight.
 */
using Newtonsoft.Json.Linq;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SkillTreeTooltip : MonoBehaviour
{
	/// <summary>
	/// Receives the node widget the tooltip was last opened for, when OnUnlock fires.
	/// </summary>
	public delegate void Callback(SkillTreeNode node);

	public Color ColorDisabled = new Color(0.6f, 0.6f, 0.6f, 0.5f);

	public Color ColorEnabled = new Color(0.2f, 1f, 0.2f, 0.5f);

	public Sprite SpriteComplete;

	public Sprite SpriteLocked;

	public Sprite SpriteUnlocked;

	private TextMeshProUGUI _title;

	private Image _bg1;

	private Image _icon1;

	private Image _lockedbg1;

	private TextMeshProUGUI _desc1;

	private TextMeshProUGUI _locked1;

	private Image _lockedbg2;

	private Image _bg2;

	private Image _icon2;

	private TextMeshProUGUI _desc2;

	private TextMeshProUGUI _locked2;

	private RectTransform _panel;

	private RectTransform _movable;

	private RectTransform _arrowDown;

	private RectTransform _arrowUp;

	private RectTransform _closeButton;

	/// <summary>
	/// Reused buffer for GetLocalCorners, which fills four corners in the order bottom-left,
	/// top-left, top-right, bottom-right.
	/// </summary>
	private Vector3[] _localCorners = new Vector3[4];

	private Button _button;

	private Callback _callback;

	/// <summary>
	/// Added to the node's anchored y to place the movable group: OffsetUp for nodes above zero,
	/// OffsetDown for the rest.
	/// </summary>
	public float OffsetUp = 500f;

	public float OffsetDown = -200f;

	/// <summary>
	/// Subtracted from the node x when x is negative and added otherwise, so -175 puts the arrow
	/// 175 units nearer the centre: x -300 gives -125, and x 300 gives 125.
	/// </summary>
	public float DownArrowHorizOffset = -175f;

	public float UpArrowHorizOffset = -175f;

	private string _nodeId;

	private SkillTreeNode _nodeWidget;

	public void SetNode(SkillTreeNode nodeWidget, Callback callback)
	{
		// Activated first, because StartCoroutine below needs an active GameObject.
		gameObject.SetActive(true);
		_callback = callback;
		// Only one node stays highlighted: the previous node is cleared before the new one is
		// stored.
		if (_nodeWidget != null)
		{
			_nodeWidget.ShowHighlight(false);
		}
		_nodeWidget = nodeWidget;
		nodeWidget.ShowHighlight(true);
		// Child lookups run only on the first call, and later calls reuse the cached references.
		if (_movable == null)
		{
			_movable = UnityInterface.FindChild<RectTransform>(gameObject, "movable");
			_arrowDown = UnityInterface.FindChild<RectTransform>(gameObject, "movable/point_down");
			_arrowUp = UnityInterface.FindChild<RectTransform>(gameObject, "movable/point_up");
			_movable = UnityInterface.FindChild<RectTransform>(gameObject, "movable");
			_panel = UnityInterface.FindChild<RectTransform>(gameObject, "movable/panel");
			_title = UnityInterface.FindChild<TextMeshProUGUI>(_movable.gameObject, "panel/title");
			_locked1 = UnityInterface.FindChild<TextMeshProUGUI>(_movable.gameObject, "panel/unlock_previous/desc");
			_lockedbg1 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/unlock_previous");
			_lockedbg2 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/unlock_level_7");
			_desc1 = UnityInterface.FindChild<TextMeshProUGUI>(_movable.gameObject, "panel/bg1/desc1");
			_desc2 = UnityInterface.FindChild<TextMeshProUGUI>(_movable.gameObject, "panel/bg2/desc2");
			_locked2 = UnityInterface.FindChild<TextMeshProUGUI>(_movable.gameObject, "panel/unlock_level_7/desc");
			_bg1 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/bg1");
			_icon1 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/bg1/icon");
			_bg2 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/bg2");
			_icon2 = UnityInterface.FindChild<Image>(_movable.gameObject, "panel/bg2/icon");
			_button = UnityInterface.FindChild<Button>(_movable.gameObject, "panel/button");
			_closeButton = UnityInterface.FindChild<RectTransform>(_movable.gameObject, "CloseButton");
		}
		_nodeId = nodeWidget.GetNode();
		// The tuning entry must hold a name and at least two tiers, each with a desc string.
		JObject tuning = BoardLogic.SkillTreeTuning["SkillTree"][_nodeId] as JObject;
		string name = (string)tuning["name"];
		_title.SetText(name.ToUpper() + " NODE");
		string tier1Desc = (string)tuning["tiers"][0]["desc"];
		string tier2Desc = (string)tuning["tiers"][1]["desc"];
		_desc1.SetText(tier1Desc);
		_desc2.SetText(tier2Desc);
		// These defaults cover any tier value other than 0 or 1: both rows disabled and marked
		// complete, no lock notes and no button.
		bool active = false;
		string lockedText1 = null;
		string lockedText2 = null;
		Color bg1Color = ColorDisabled;
		Color bg2Color = ColorDisabled;
		Sprite icon1Sprite = SpriteComplete;
		Sprite icon2Sprite = SpriteComplete;
		int unlockState = PlayerTree.GetUnlockedTier(_nodeId);
		// At tier 0, tier 1 can be bought only once prerequisites are met, and tier 2 shows as
		// locked either way.
		if (unlockState == 0)
		{
			if (PlayerTree.ArePrerequisitesFilled(_nodeId))
			{
				active = true;
				bg1Color = ColorEnabled;
				icon1Sprite = SpriteUnlocked;
			}
			else
			{
				lockedText1 = "Unlock previous nodes";
				icon1Sprite = SpriteLocked;
			}
			lockedText2 = "Unlock Tier 1";
			icon2Sprite = SpriteLocked;
		}
		else if (unlockState == 1)
		{
			// At tier 1, tier 2 opens at the level given for the node; for example, a requirement
			// of 7 at player level 5 gives "Reach Player Level 7 to unlock Tier 2".
			int levelRequired = PlayerTree.GetLevelRequired(_nodeId, 1);
			if (PlayerLevel.Get() >= levelRequired)
			{
				active = true;
				bg2Color = ColorEnabled;
				icon2Sprite = SpriteUnlocked;
			}
			else
			{
				lockedText2 = "Reach Player Level " + levelRequired + " to unlock Tier 2";
				icon2Sprite = SpriteLocked;
			}
			icon1Sprite = SpriteComplete;
		}
		// The unlock button shows only when a tier can be bought now.
		_button.gameObject.SetActive(active);
		if (lockedText1 != null)
		{
			_lockedbg1.gameObject.SetActive(true);
			_locked1.SetText(lockedText1);
		}
		else
		{
			_lockedbg1.gameObject.SetActive(false);
		}
		if (lockedText2 != null)
		{
			_lockedbg2.gameObject.SetActive(true);
			_locked2.SetText(lockedText2);
		}
		else
		{
			_lockedbg2.gameObject.SetActive(false);
		}
		_bg1.color = bg1Color;
		_bg2.color = bg2Color;
		_icon1.sprite = icon1Sprite;
		_icon2.sprite = icon2Sprite;
		RectTransform nodeRect = nodeWidget.GetComponent<RectTransform>();
		// For example, a node at y 100 with OffsetUp 500 anchors the panel from its top at movable
		// y 600, and a node at y -50 with OffsetDown -200 anchors it from its bottom at -250.
		if (nodeRect.anchoredPosition.y > 0f)
		{
			float y = nodeRect.anchoredPosition.y + OffsetUp;
			_panel.anchorMin = new Vector2(0.5f, 1f);
			_panel.anchorMax = new Vector2(0.5f, 1f);
			_panel.pivot = new Vector2(0.5f, 1f);
			_movable.anchoredPosition = new Vector2(0f, y);
			StartCoroutine(ShowArrow(true, nodeRect.anchoredPosition.x));
		}
		else
		{
			float y = nodeRect.anchoredPosition.y + OffsetDown;
			_panel.anchorMin = new Vector2(0.5f, 0f);
			_panel.anchorMax = new Vector2(0.5f, 0f);
			_panel.pivot = new Vector2(0.5f, 0f);
			_movable.anchoredPosition = new Vector2(0f, y);
			StartCoroutine(ShowArrow(false, nodeRect.anchoredPosition.x));
		}
		// These hides run before ShowArrow does anything, since it yields once first, so the
		// previous node's arrows and close button don't show in a stale spot for that frame.
		_arrowDown.gameObject.SetActive(false);
		_arrowUp.gameObject.SetActive(false);
		_closeButton.gameObject.SetActive(false);
	}

	public void OnUnlock()
	{
		_callback?.Invoke(_nodeWidget);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
		// Dropping the reference means a later SetNode has no old node to un-highlight.
		if (_nodeWidget != null)
		{
			_nodeWidget.ShowHighlight(false);
			_nodeWidget = null;
		}
	}

	private IEnumerator ShowArrow(bool pointUp, float x)
	{
		// Waits one frame, so the arrows and close button appear a frame after SetNode.
		yield return null;
		_arrowDown.gameObject.SetActive(!pointUp);
		_arrowUp.gameObject.SetActive(pointUp);
		if (pointUp)
		{
			// An arrow left of centre is mirrored by a 180 degree Y rotation, and an arrow right
			// of centre is reset to 0.
			if (x < 0f)
			{
				_arrowUp.anchoredPosition = new Vector2(x - UpArrowHorizOffset, _arrowUp.anchoredPosition.y);
				_arrowUp.localEulerAngles = new Vector3(_arrowUp.localEulerAngles.x, 180f, _arrowUp.localEulerAngles.z);
			}
			else
			{
				_arrowUp.anchoredPosition = new Vector2(x + UpArrowHorizOffset, _arrowUp.anchoredPosition.y);
				_arrowUp.localEulerAngles = new Vector3(_arrowUp.localEulerAngles.x, 0f, _arrowUp.localEulerAngles.z);
			}
		}
		else if (x < 0f)
		{
			_arrowDown.anchoredPosition = new Vector2(x - DownArrowHorizOffset, _arrowDown.anchoredPosition.y);
			_arrowDown.localEulerAngles = new Vector3(_arrowDown.localEulerAngles.x, 180f, _arrowDown.localEulerAngles.z);
		}
		else
		{
			_arrowDown.anchoredPosition = new Vector2(x + DownArrowHorizOffset, _arrowDown.anchoredPosition.y);
			_arrowDown.localEulerAngles = new Vector3(_arrowDown.localEulerAngles.x, 0f, _arrowDown.localEulerAngles.z);
		}
		// Corner 2 is the panel's top-right in its local space; the close button takes the panel's
		// anchors and uses that corner as its anchored position.
		_panel.GetLocalCorners(_localCorners);
		Vector3 corner = _localCorners[2];
		_closeButton.gameObject.SetActive(true);
		_closeButton.anchorMin = _panel.anchorMin;
		_closeButton.anchorMax = _panel.anchorMax;
		_closeButton.anchoredPosition = (Vector2)corner;
	}
}
