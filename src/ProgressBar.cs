/*
 * Draws the player's XP bar: a fill width proportional to progress between the current level's XP
 * bounds, an XP text and a level label. Child lookups happen lazily on the first change, and calls
 * with unchanged XP return early.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;

public class ProgressBar : MonoBehaviour {
    /// <summary>
    /// Starts at -1 so that the first call with any real XP redraws.
    /// </summary>
    private int _xp = -1;
    private RectTransform _mask;
    private RectTransform _bar;
    private TextMeshProUGUI _text;
    private TextMeshProUGUI _level;

    public void RefreshXP(int xp = -1) {
        // A negative argument, including the default, reads the player's current XP.
        if(xp < 0) {
            xp = PlayerLevel.GetXP();
        }

        if(xp == _xp) {
            return;
        }

        _xp = xp;

        if(_mask == null) {
            _mask = UnityInterface.FindChild<RectTransform>(gameObject, "Bar/Mask");
            _bar = UnityInterface.FindChild<RectTransform>(_mask.gameObject, "Progress");
            _text = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Text");
            _level = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Level");
        }

        PlayerLevel.LevelInfo info = PlayerLevel.CalculateLevelInfo(xp);

        float maxSize = _mask.sizeDelta.x;
        // With bounds 100 and 300 and 200 XP, the ratio is 0.5; with a 120-unit mask, the fill
        // width is 60.
        float ratio = (float)(xp - info.xp1) / (info.xp2 - info.xp1);
        if(ratio > 1) {
            ratio = 1;
        }
        float w = maxSize * ratio;
        if(w > maxSize) {
            w = maxSize;
        }

        // A 2-unit minimum keeps a sliver visible at zero progress.
        if(w < 2) {
            w = 2;
        }

        _bar.sizeDelta = new Vector2(w, _bar.sizeDelta.y);

        // XP at or above the upper bound shows MAX instead of a fraction.
        if(xp >= info.xp2) {
            _text.SetText("MAX");
        } else {
            _text.SetText(xp + "/" + info.xp2);
        }

        _level.SetText("LEVEL " + info.level);
    }
}
