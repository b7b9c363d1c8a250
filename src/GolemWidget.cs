/*
 * Checks the golem unlock timer every frame. It shows the remaining time only while that is within
 * one day, and clicking opens the unit list on the golem.
 */
using TMPro;
using UnityEngine;

public class GolemWidget : MonoBehaviour
{
    private TextMeshProUGUI _golemCounter;

    private void Update()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (_golemCounter == null)
        {
            _golemCounter = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "counter/text");
        }

        int secondsLeft = Inventory.SecondsToUnlockGolem();
        // 60 * 60 * 24 is 86400 seconds, so 90000 seconds left hides the widget, while 3600
        // seconds shows "1 hour"-style text from Utils.FormatTime.
        if (secondsLeft > 0 && secondsLeft <= (60 * 60 * 24))
        {
            gameObject.SetActive(true);
            _golemCounter.SetText(Utils.FormatTime(secondsLeft));
        }
        else
        {
            // At zero or below, the screen manager is notified before the widget hides. A
            // deactivated object stops receiving Update calls.
            if(secondsLeft <= 0)
            {
                ScreenManager.Instance.GolemReady();
            }

            gameObject.SetActive(false);
        }
    }

    public void OnClicked()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.UnitListScreen, null);
        ScreenManager.Instance.UnitListScreen.OpenUnit("Golem");
    }
}
