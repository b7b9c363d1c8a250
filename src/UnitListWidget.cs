/*
 * Shows one unit type as a list entry with its icon and spawn cost. Its button calls the given
 * callback when the type is in the team's units, or whenever a callback was passed.
 */
using Newtonsoft.Json.Linq;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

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
		if (_icon == null)
		{
			_pip = (GameObject)UnityInterface.FindChild(gameObject, "pip");
			_icon = UnityInterface.FindChild<Image>(gameObject, "Image");
			_spawnCostText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "SpawnCost");
		}
		Button button = GetComponent<Button>();
		if (button != null)
		{
			// Clearing the listeners stops a reused widget from firing the callbacks of its
			// earlier units.
			button.onClick.RemoveAllListeners();
		}
		JObject unitTuning = BoardLogic.Instance.GetUnitTuning(unitType);
		int spawnCost = (int)unitTuning["spawn"];
		_spawnCostText.SetText(spawnCost.ToString());
		Sprite icon = LoadIcon(Utils.JSONGet(unitTuning, "icon", ""));
		_icon.sprite = icon;
		// Team units always look normal and are clickable, even with no callback.
		if (BoardLogic.TeamDoc["units"][unitType] is JObject)
		{
			_icon.color = Color.white;
			if (button != null)
			{
				button.interactable = true;
				button.onClick.AddListener(delegate
				{
					callback?.Invoke();
				});
			}
		}
		else
		{
			// Other units are dimmed and not clickable, unless a callback was passed.
			_icon.color = ((callback != null) ? Color.white : UnavailableUnit);
			if (button != null)
			{
				button.interactable = callback != null;
				if (callback != null)
				{
					button.onClick.AddListener(delegate
					{
						callback?.Invoke();
					});
				}
			}
		}
		// Each SetUnit call resets the pip, and SetPip turns it back on.
		if (_pip != null)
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
