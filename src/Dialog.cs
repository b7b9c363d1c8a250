/*
 * Modal input dialog that destroys itself when closed. One Show overload fills the input field
 * with given text and hides the dropdown; the other fills the dropdown and copies the text of the
 * selected entry into the input field. The OK button and the Enter keys call onOk. A click on the
 * background calls onCancel when one is given and closes the dialog either way. Each callback
 * receives the dialog, so it can read GetInputText before the object is gone.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

public class Dialog : MonoBehaviour
{
	TextMeshProUGUI _title;
	TextMeshProUGUI _description;
	public Dropdown Options;
	InputField _inputField;
	UnityEngine.Events.UnityAction<Dialog> _onOk;

	/// <summary>
	/// Enter or keypad Enter acts like OK: onOk is invoked only if one was set, and then the dialog
	/// is destroyed.
	/// </summary>
	private void Update()
	{
		if (Input.GetKeyUp(KeyCode.Return) || Input.GetKeyUp(KeyCode.KeypadEnter)) {
			_onOk?.Invoke(this);
			CloseDialog();
		}
	}

	public void Show(string title, string description, string text, UnityEngine.Events.UnityAction<Dialog> onOk, UnityEngine.Events.UnityAction<Dialog> onCancel = null)
	{
		ShowInternal(title, description, onOk, onCancel);
		Options.gameObject.SetActive(false);
		_inputField.text = text;
	}

	/// <summary>
	/// ShowInternal must run first because it looks up _inputField. The list needs at least one
	/// entry, since the input field is seeded from options[0].
	/// </summary>
	public void Show(string title, string description, List<string> options, UnityEngine.Events.UnityAction<Dialog> onOk, UnityEngine.Events.UnityAction<Dialog> onCancel = null)
	{
		ShowInternal(title, description, onOk, onCancel);
		Options.ClearOptions();
		Options.AddOptions(options);
		Options.gameObject.SetActive(true);
		Options.onValueChanged.AddListener(OnOptionSelected);
		_inputField.text = Options.options[0].text;
	}

	void ShowInternal(string title, string description, UnityEngine.Events.UnityAction<Dialog> onOk, UnityEngine.Events.UnityAction<Dialog> onCancel)
	{
		_onOk = onOk;
		_title = transform.Find("Title").gameObject.GetComponent<TextMeshProUGUI>();
		_title.SetText(title);
		_description = transform.Find("Description").gameObject.GetComponent<TextMeshProUGUI>();
		_description.SetText(description);
		_inputField = transform.Find("InputField").gameObject.GetComponent<InputField>();
		var okButton = transform.Find("Button").gameObject.GetComponent<Button>();
		// Listeners run in the order they were added, so onOk sees the dialog before CloseDialog
		// destroys it.
		okButton.onClick.AddListener(() => onOk(this));
		var bgButton = transform.Find("BG").gameObject.GetComponent<Button>();
		if (onCancel != null) {
			bgButton.onClick.AddListener(() => onCancel(this));
		}
		okButton.onClick.AddListener(CloseDialog);
		bgButton.onClick.AddListener(CloseDialog);
		_inputField.Select();
	}

	/// <summary>
	/// Unity defers Destroy to the end of the frame, so callbacks invoked just before this still
	/// find the object.
	/// </summary>
	void CloseDialog()
	{
		Destroy(gameObject);
	}

	public string GetInputText()
	{
		return _inputField.text;
	}

	public void OnOptionSelected(int option)
	{
		Debug.Log(option);
		_inputField.text = Options.options[option].text;
	}

}
