/*
 * A name-entry panel. Show activates it and focuses the input. A non-empty name is sent to
 * Commands.SetPlayerName, then the panel hides and the optional callback runs.
 */
using TMPro;
using UnityEngine;

public class EnterName : MonoBehaviour
{
    public delegate void Callback();

    private TMP_InputField _input;
    private Callback _callback;

    public void Show(Callback callback = null)
    {
        _callback = callback;
        gameObject.SetActive(true);

        _input = UnityInterface.FindChild<TMP_InputField>(gameObject, "InputField");
        _input.ActivateInputField();
    }

    public void OnNameUpdated(string name)
    {
        // An empty name reopens and refocuses the field instead of submitting, and keeps the same
        // callback.
        if (name == "")
        {
            Show(_callback);
            return;
        }

        Commands.SetPlayerName(name);
        gameObject.SetActive(false);

        _callback?.Invoke();
    }

    public void OnOk()
    {
        // This reads _input, so Show must have run first.
        OnNameUpdated(_input.text);
    }   
}
