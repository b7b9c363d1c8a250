/*
 * Panel for one passive income type. SetType caches the child widgets and forces a full refresh.
 * Refresh compares this panel's type with the type currently running. If they match, it shows the
 * accrued count, the time to the next point (or MAX) and the collect button. Otherwise it shows a
 * start button labelled FISH, or SWITCH when another type is running, plus the earning rate for
 * this type. An unforced refresh updates only the count, timer and pip, leaving the button layout
 * as the last forced call set it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;

public class PassiveIncomePanel : MonoBehaviour {
    public Sprite StartPlain;
    public Sprite StartHighlight;
    public Sprite SwitchPlain;
    public Sprite SwitchHighlight;

    string _incomeType;

    Button _startButton;
    Button _collectButton;
    TextMeshProUGUI _fishingTimeText;
    TextMeshProUGUI _nextInTimer;
    TextMeshProUGUI _fishedCount;
    GameObject _fished;
    GameObject _next;
    GameObject _pip;

    public void SetType(string incomeType) {
        _incomeType = incomeType;

        _startButton = UnityInterface.FindChild<Button>(gameObject, "StartButton");
        _collectButton = UnityInterface.FindChild<Button>(gameObject, "CollectButton");
        _fishingTimeText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "FishingTime");
        _fished = (GameObject)UnityInterface.FindChild(gameObject, "total_fished");
        _next = (GameObject)UnityInterface.FindChild(gameObject, "Next");
        _fishedCount = UnityInterface.FindChild<TextMeshProUGUI>(_fished, "num");
        _nextInTimer = UnityInterface.FindChild<TextMeshProUGUI>(_next, "NextInTime");
        _pip = (GameObject)UnityInterface.FindChild(gameObject, "CollectButton/pip");

        // Only a forced refresh sets which buttons and texts are visible, so the first refresh has
        // to be forced.
        Refresh(true);
    }

    public void Refresh(bool force = false) {
        string currentType = Passive.GetCurrentType();
        // Only the type currently running has live counters; every other panel shows the start or
        // switch view.
        if(currentType == _incomeType) {
            long now = ServerTime.Get();
            int count = Passive.Calculate(now);
            // At the cap the timer reads MAX; the recharge time is only queried below the cap.
            if(count == Passive.GetCap(currentType)) {
                _nextInTimer.SetText("MAX");
            } else {
                int timeUntil = Passive.GetTimeUntilRecharge(now);
                _nextInTimer.SetText(Utils.FormatTime(timeUntil));
            }

            _fishedCount.SetText(count.ToString());

            // Layout toggles run only when forced, so periodic unforced calls change just the
            // texts and the pip.
            if(force) {
                _startButton.gameObject.SetActive(false);
                _collectButton.gameObject.SetActive(true);
                _fishingTimeText.gameObject.SetActive(false);
                _next.SetActive(true);
                _fished.SetActive(true);
            }

            // The collect pip shows only when the fishing pip flag is set and no tutorial is
            // active.
            _pip.SetActive(Pips.IsFishingPipped() && !Pips.InTutorial());
        } else {
            if(force) {
                _startButton.gameObject.SetActive(true);
                _collectButton.gameObject.SetActive(false);
                _fishingTimeText.gameObject.SetActive(true);
                _next.SetActive(false);
                _fished.SetActive(false);

                // An empty current type means nothing is running, so the button offers FISH; any
                // other value means this panel would replace it, so the button offers SWITCH.
                bool switch_ = currentType != "";
                UnityInterface.FindChild<Image>(_startButton.gameObject, "pressed").sprite = switch_ ? SwitchHighlight : StartHighlight;
                UnityInterface.FindChild<Image>(_startButton.gameObject, "bg").sprite = switch_ ? SwitchPlain : StartPlain;
                UnityInterface.FindChild<TextMeshProUGUI>(_startButton.gameObject, "caption").SetText(switch_ ? "SWITCH" : "FISH");

                SetFishingTime();
            }

            // The pip is hidden for inactive types, even on unforced refreshes.
            _pip.SetActive(false);
        }
    }

    /// <summary>
    /// Maps known type keys to display names; an unknown key is shown as is.
    /// </summary>
    string GetCurrencyName() {
        switch(_incomeType) {
            case "skillpoint": return "Talent Point";
            case "regular": return "Gold";
            case "unitxp": return "Creature Part";
            default: return _incomeType;
        }
    }
    private void SetFishingTime() {
        // The value is seconds per point; 7200 gives 120 min, so "2 hr", and the
        // division drops remainders, so 90 s reads "1 min".
        int secs = (int)Passive.GetTuning(_incomeType)["secs_per_point"];

        // Units step up at 60 seconds and at 60 minutes: 59 reads "59 secs", and 3599 reads "59
        // min".
        if(secs >= 60) {
            int min = secs / 60;
            if(min >= 60) {
                int hr = min / 60;
                _fishingTimeText.SetText("Fishing time: " + hr + " hr/" + GetCurrencyName());
            } else {
                _fishingTimeText.SetText("Fishing time: " + min + " min/" + GetCurrencyName());
            }
        } else {
            _fishingTimeText.SetText("Fishing time: " + secs + " secs/" + GetCurrencyName());
        }
    }
}
