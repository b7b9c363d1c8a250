/*
 * A yes/no switch: Set stores the starting state and callback, and Toggle flips the state, reports
 * it and redraws.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SwitchYesNo : MonoBehaviour
{
	public delegate void OnChanged(bool yes);

	private Image _bg;

	private TextMeshProUGUI _yesText;

	private TextMeshProUGUI _noText;

	private bool _yes;

	private OnChanged _callback;

	public void Set(bool yes, OnChanged callback)
	{
		// Set must run before Toggle, because it finds the widgets that Refresh changes.
		_bg = UnityInterface.FindChild<Image>(gameObject, "bg");
		_yesText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "yes");
		_noText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "no");
		_callback = callback;
		_yes = yes;
		Refresh();
	}

	private void Refresh()
	{
		if (_yes)
		{
			// A negative X scale mirrors the background to the yes side; the chosen label turns
			// black and the other grey.
			_bg.transform.localScale = new Vector3(-1f, 1f, 1f);
			_yesText.color = Color.black;
			_noText.color = new Color(0.5f, 0.5f, 0.5f);
		}
		else
		{
			_bg.transform.localScale = new Vector3(1f, 1f, 1f);
			_noText.color = Color.black;
			_yesText.color = new Color(0.5f, 0.5f, 0.5f);
		}
	}

	public void Toggle()
	{
		// The callback gets the new value before the switch redraws.
		_yes = !_yes;
		_callback?.Invoke(_yes);
		Refresh();
	}
}
