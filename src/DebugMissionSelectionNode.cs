/*
 * A debug list entry that shows a mission name and, when clicked, pushes the HUD screen with that
 * mission in "debug" mode. SetMissionInfo can be called again on the same node. Each call replaces
 * the click listener and resets the button to interactable, with white normal and highlighted
 * colours.
 */
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using UnityEngine;

public class DebugMissionSelectionNode : MonoBehaviour
{
    private string _missionName;

    void Start()
    {

    }

    void Update()
    {

    }

    public void SetMissionInfo(string missionName)
    {
        _missionName = missionName;

        UnityInterface.FindChild<Text>(gameObject, "Text").text = missionName;

        var button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(OnClick);

        button.interactable = true;

        var colors = button.colors;
        colors.normalColor = Color.white;
        colors.highlightedColor = Color.white;
        button.colors = colors;
    }

    private void OnClick()
    {
        // The push data is a JSON object that carries the mission name and the mode.
        ScreenManager.Instance.Push(ScreenManager.Instance.HUDScreen, new JObject()
        {
            ["mission"] = _missionName,
            ["mode"] = "debug"
        });
    }
}
