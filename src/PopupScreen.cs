/*
 * A dialog that shows a title and description with either a single close action or a yes/no pair.
 * Show takes a Message, stores its callbacks and shows the yes and no buttons only when
 * yesCallback is set. OnCloseDialog and OnAcceptDialog each run their own callback and then hide
 * the popup. SetRefreshText installs a function whose result replaces the description every frame.
 * Show clears that function, so it must be set after Show.
 */
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PopupScreen : MonoBehaviour
{
    public delegate void OnClose();
    public delegate void OnYes();
    public delegate string OnRefreshText();

    public struct Message
    {
        public string title;
        public string description;
        /// <summary>
        /// Run when the dialog is closed; in yes/no mode this is also the No path.
        /// </summary>
        public OnClose okCallback;
        /// <summary>
        /// Run by the Yes button; setting it is what turns on yes/no mode.
        /// </summary>
        public OnYes yesCallback;                            // used for Okay/Cancel pattern

        public Message(string title_, string desc_, OnClose closeCallback_, OnYes yesCallback = null)
        {
            title = title_;
            description = desc_;
            okCallback = closeCallback_;
            this.yesCallback = yesCallback;
        }
    }

    TextMeshProUGUI _title;
    TextMeshProUGUI _description;
    OnClose _closeCallback;
    OnYes _yesCallback;

    Button _yesButton; // hide yes/no by default
    Button _noButton;

    OnRefreshText _refreshText;

    public void OnInit()
    {
        _description = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Description");
        _title = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Title");
        _yesButton = UnityInterface.FindChild<Button>(gameObject, "YesButton");
        _noButton = UnityInterface.FindChild<Button>(gameObject, "NoButton");
    }

    public void Show(object data)
    {
        // The data must be a boxed Message; any other type throws on the cast.
        Message msg = (Message)data;

        _title.SetText(msg.title);
        _description.SetText(msg.description);
        _closeCallback = msg.okCallback;
        _yesCallback = msg.yesCallback;

        bool yesNoMode = (_yesCallback != null);

        _yesButton.gameObject.SetActive(yesNoMode);
        _noButton.gameObject.SetActive(yesNoMode);

        // Clears a live-text function left over from an earlier popup.
        _refreshText = null;
        gameObject.SetActive(true);
    }

    public void Close()
    {
        OnCloseDialog();
    }

    void Update()
    {
        if (_refreshText != null)
        {
            // Overwrites the description set by Show on every frame while a refresh function is
            // set.
            _description.SetText(_refreshText());
        }
    }

    public void SetRefreshText(OnRefreshText refreshText)
    {
        _refreshText = refreshText;
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void OnCloseDialog()       // onclick
    {
        // The callback runs before the popup is hidden, so IsVisible still returns true inside it.
        _closeCallback?.Invoke();
        gameObject.SetActive(false);
    }

    public void OnAcceptDialog()      // onclick
    {
        // Accepting runs only the yes callback; okCallback is not invoked.
        _yesCallback?.Invoke();
        gameObject.SetActive(false);
    }

    public GameObject GetYesButton()
    {
        return _yesButton.gameObject;
    }

    public GameObject GetNoButton()
    {
        return _noButton.gameObject;
    }

    /// <summary>
    /// These getters look the child up by name on every call; they are not cached.
    /// </summary>
    public GameObject GetBGButton()
    {
        return (GameObject)UnityInterface.FindChild(gameObject, "bg");
    }

    public GameObject GetPanel()
    {
        return (GameObject)UnityInterface.FindChild(gameObject, "PopupPanel");
    }

    public GameObject GetCloseButton()
    {
        return (GameObject)UnityInterface.FindChild(gameObject, "CloseButton");
    }
}
