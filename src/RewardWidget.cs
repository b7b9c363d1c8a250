/*
 * Shows one reward in one of three child layouts: currency, unit or item. Each setter activates
 * the matching child, hides the other two, and fills its image and text. Icons load from Resources
 * by name. Currency shows the amount with commas; units and items show their tuning names.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;
using Newtonsoft.Json.Linq;

public class RewardWidget : MonoBehaviour {
    public void SetCurrency(string rewardType, int rewardValue) {
        // Every setter sets all three modes, so a widget reused for a different kind of reward
        // shows only the current layout.
        EnableMode("currency", true);
        EnableMode("unit", false);
        EnableMode("item", false);

        Sprite icon = LoadIcon(rewardType);
        string strValue = Utils.FormatWithCommas(rewardValue);

        UnityInterface.FindChild<Image>(gameObject, "currency/Image").sprite = icon;
        UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "currency/Text").SetText(strValue);
    }

    public void SetUnit(string unit) {
        EnableMode("currency", false);
        EnableMode("unit", true);
        EnableMode("item", false);

        JObject tuning = BoardLogic.Instance.GetUnitTuning(unit);

        // Unit tuning without an icon falls back to "wolf", and without a name falls back to the
        // raw unit id.
        Sprite icon = LoadIcon(Utils.JSONGet(tuning, "icon", "wolf"));
        string strValue = Utils.JSONGet(tuning, "name", unit);

        UnityInterface.FindChild<Image>(gameObject, "unit/Image").sprite = icon;
        UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "unit/Text").SetText(strValue);
    }

    public void SetItem(string item) {
        EnableMode("currency", false);
        EnableMode("unit", false);
        EnableMode("item", true);

        // Unlike SetUnit, item name and icon are read with no fallback values.
        JObject tuning = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
        string name = (string)tuning["name"];
        Sprite icon = LoadIcon((string)tuning["icon"]);

        UnityInterface.FindChild<Image>(gameObject, "item/Image").sprite = icon;
        UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "item/Text").SetText(name);
    }

    private void EnableMode(string mode, bool enable) {
        ((GameObject)UnityInterface.FindChild(gameObject, mode)).SetActive(enable);
    }

    private Sprite LoadIcon(string icon) {
        // Resources.Load returns null when no sprite exists at that path, which leaves the image
        // without a sprite.
        return Resources.Load<Sprite>(icon);
    }
}
