using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// One entry in the unit list: icon, spawn cost and an optional click callback.
/// </summary>
public class UnitListWidget : MonoBehaviour
{
	public delegate void Callback();

	public Color UnavailableUnit = new Color(0f, 0f, 0f, 0.5f);

	private string _unitType;

	private GameObject _pip;

	private Image _icon;

	private TextMeshProUGUI _spawnCostText;

	public void SetUnit(string unitType, Callback callback = null)
	{
		_unitType = unitType;
		if ((UnityEngine.Object)_icon == (UnityEngine.Object)null)
		{
			_pip = (GameObject)UnityInterface.FindChild(base.gameObject, "pip");
			_icon = UnityInterface.FindChild<Image>(base.gameObject, "Image");
			_spawnCostText = UnityInterface.FindChild<TextMeshProUGUI>(base.gameObject, "SpawnCost");
		}
		// Old listeners are removed first so a reused widget does not fire the callbacks of
		// earlier units.
		Button button = ((Component)this).GetComponent<Button>();
		if ((UnityEngine.Object)button != (UnityEngine.Object)null)
		{
			((UnityEvent)button.onClick).RemoveAllListeners();
		}
		JObject unitTuning = BoardLogic.Instance.GetUnitTuning(unitType);
		int spawnCost = (int)unitTuning["spawn"];
		((TMP_Text)_spawnCostText).SetText(((object)spawnCost).ToString());
		Sprite icon = LoadIcon(Utils.JSONGet(unitTuning, "icon", ""));
		_icon.sprite = icon;
		// Units present in the team document are always drawn at full colour. Any other unit is
		// dimmed and not clickable unless a callback is given.
		if (BoardLogic.TeamDoc["units"][unitType] is JObject)
		{
			((Graphic)_icon).color = Color.white;
			if ((UnityEngine.Object)button != (UnityEngine.Object)null)
			{
				((Selectable)button).interactable = true;
				((UnityEvent)button.onClick).AddListener((UnityAction)delegate
				{
					callback?.Invoke();
				});
			}
		}
		else
		{
			((Graphic)_icon).color = (((object)callback != null) ? Color.white : UnavailableUnit);
			if ((UnityEngine.Object)button != (UnityEngine.Object)null)
			{
				((Selectable)button).interactable = callback != null;
				if (callback != null)
				{
					((UnityEvent)button.onClick).AddListener((UnityAction)delegate
					{
						callback?.Invoke();
					});
				}
			}
		}
		// Every SetUnit call clears the pip; callers set it again through SetPip.
		if ((UnityEngine.Object)_pip != (UnityEngine.Object)null)
		{
			_pip.SetActive(false);
		}
	}

	public string GetUnitType()
	{
		return _unitType;
	}

	public void SetPip(bool set)
	{
		_pip.SetActive(set);
	}

	private Sprite LoadIcon(string icon)
	{
		return Resources.Load<Sprite>(icon);
	}
}
