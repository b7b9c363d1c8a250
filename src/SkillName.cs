/*
 * Fills a skill caption from a config's "ui" block: the name in upper case, an icon loaded from
 * Resources, and the description. The widget hides itself when given null. Child lookups are
 * cached on the first call, even when that call passes null.
 */
using UnityEngine;
using System;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;
using Newtonsoft.Json.Linq;

public class SkillName : MonoBehaviour {
    private TextMeshProUGUI _skillName;
    private TextMeshProUGUI _skillDesc;
    private Image _skillIcon;

    public void SetSkill(JObject config) {
        if(_skillName == null) {
            _skillName = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "TextStack/SkillName");
            _skillDesc = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "TextStack/Description");
            _skillIcon = UnityInterface.FindChild<Image>(gameObject, "skillIcon");
        }

        // A null config hides the widget; a later non-null call shows it again.
        if(config == null) {
            gameObject.SetActive(false);
            return;
        } else {
            gameObject.SetActive(true);
        }

        JObject ui = config["ui"] as JObject;
        string name = (string)ui["name"];
        string icon = (string)ui["icon"];
        string text = (string)ui["text"];

        _skillName.SetText(name.ToUpper());
        _skillIcon.sprite = Resources.Load<Sprite>(icon);
        _skillDesc.SetText(text);
    }
}
