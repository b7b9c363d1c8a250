/*
 * Plays the Sound event on a left click, but only while this object has a Button that is active
 * and interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonSound : MonoBehaviour, IPointerClickHandler
{
	public FMODEventWrapper Sound;

	private Button _button;


	void Start()
	{
		_button = GetComponent<Button>();
	}


	public void OnPointerClick(PointerEventData data)
	{
		if (data.button != PointerEventData.InputButton.Left)
		{
			return;
		}

		if (_button != null && _button.IsActive() && _button.IsInteractable() && Sound != null)
		{
			Sound.Play();
		}
	}
}
