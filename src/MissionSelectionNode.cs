/*
 * Configures one mission button on a campaign map for either the normal or the hard track. It
 * picks the sprite set for that track, then shows the mission's label and wires the click handler
 * when allowed. Finally it sets the pedestal sprite to empty, active or complete from the player's
 * progress on that track. A locked hard mission stays labelled and clickable but shows the empty
 * pedestal.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;

public class MissionSelectionNode : MonoBehaviour {
    public Sprite HardComplete;
    public Sprite HardEmpty;
    public Sprite HardActive;
    public Sprite NormalActive;
    public Sprite NormalComplete;
    public Sprite NormalEmpty;

    private string _missionName;

    public void SetMissionInfo(string missionName, UnityEngine.Events.UnityAction onClick, bool hard) {
        _missionName = missionName;

        TextMeshProUGUI nodeName = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "button/node");

        Image pedestal = UnityInterface.FindChild<Image>(gameObject, "button/pedestal");

        Button button = GetComponent<Button>();
        // Old listeners are removed first so that reconfiguring the node does not stack click
        // handlers.
        button.onClick.RemoveAllListeners();

        string name = ScreenManager.Instance.CampaignScreen.IsDebugNames() ? missionName : Campaign.GetMissionPrintName(missionName);
        Sprite empty;
        Sprite active;
        Sprite complete;
        string type;

        if(hard) {
            empty = HardEmpty;
            active = HardActive;
            complete = HardComplete;
            type = "hard";
        } else {
            empty = NormalEmpty;
            active = NormalActive;
            complete = NormalComplete;
            type = "normal";
        }

        bool unlocked = Campaign.IsUnlocked(type, missionName);
        // Only locked normal missions are hidden and disabled; a locked hard mission takes the
        // else branch and gets its label and listener.
        if(!unlocked && !hard) {
            nodeName.gameObject.SetActive(false);
            pedestal.sprite = empty;
            button.interactable = false;
		} else {
            nodeName.gameObject.SetActive(true);
            nodeName.SetText(name);
            button.interactable = true;
            button.onClick.AddListener(onClick);
		}

        if(!unlocked) {
            pedestal.sprite = empty;
            return;
        }

        // A next index at or past the track's mission count means every mission is done. With 5
        // missions and a next index of 5, the pedestal shows complete.
        int nextIndex = Campaign.GetNextMission(type);
        var campaign = Campaign.GetMissions(type);
        if(nextIndex >= campaign.Count) {
            pedestal.sprite = complete;
            return;
        }

        string nextUp = Campaign.GetMissionName(type, nextIndex);

        // An unlocked mission that is not the next one up is shown as already complete.
        if(nextUp == missionName) {
            pedestal.sprite = active;
        } else {
            pedestal.sprite = complete;
        }
    }
}
