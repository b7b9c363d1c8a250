/*
 * At startup, builds one button per quality profile of the matched rule under this object and
 * labels each with its profile's name. A click applies that profile through the quality manager.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySettingsButtonListCreator : MonoBehaviour
{
    public GameObject ButtonPrefab;
    // Start is called before the first frame update
    void Start()
    {
        if (ButtonPrefab == null)
        {
            return;
        }

        QualitySettingsManager mgr = Singleton<QualitySettingsManager>.Instance;
        if (mgr != null)
        {
            // Relies on the manager's Awake having matched a rule; with no match the count is 0
            // and no buttons appear.
            for (int profileIdx = 0; profileIdx < mgr.GetNumQualityProfiles(); profileIdx++)
            {
                var instance = Instantiate(ButtonPrefab, this.transform, false);
                // The prefab needs a Button and a child Text, or the next lines throw
                // NullReferenceException.
                Button btn = instance.GetComponent<Button>();
                // The copy is needed because all iterations share the for variable; capturing it
                // directly would make every button apply the final count, which is out of range.
                int idx = profileIdx;
                btn.onClick.AddListener( () => {OnClick(idx);});
                Text btnLabel = instance.GetComponentInChildren<Text>();
                btnLabel.text = mgr.GetQualityProfileByIndex(profileIdx).name;
            }
        }
    }

    public void OnClick(int qualityProfileIndex)
    {
        QualitySettingsManager mgr = Singleton<QualitySettingsManager>.Instance;
        if (mgr != null)
        {
            mgr.ApplyQualityProfileByIndex(qualityProfileIndex);
        }
    }
}
