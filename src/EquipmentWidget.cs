/*
 * Shows one equipment item from the equipment tuning table with a rarity frame and an icon, and
 * forwards clicks to the callback with the item id. SetEquipment always clears the pip, so callers
 * turn it on afterwards with SetPip. SetPip needs an earlier SetEquipment, which is where the pip
 * is found.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentWidget : MonoBehaviour
{
    public delegate void Callback(string item);

    public Sprite CommonSlot;
    public Sprite RareSlot;

    private string _item;
    private GameObject _pip;
    private Image _bg;
    private Image _icon;

    public void SetEquipment(string item, Callback callback)
    {
        _item = item;

        if (_pip == null)
        {
            _pip = (GameObject)UnityInterface.FindChild(gameObject, "pip");
            _bg = UnityInterface.FindChild<Image>(gameObject, "bg");
            _icon = UnityInterface.FindChild<Image>(gameObject, "Image");
        }

        // The item id must exist under "Equipment" in the tuning data. The "rarity" and "icon"
        // keys are read from its entry.
        var tuning = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
        if ((string)tuning["rarity"] == "rare")
        {
            _bg.sprite = RareSlot;
        }
        else
        {
            _bg.sprite = CommonSlot;
        }

        var iconImage = LoadIcon((string)tuning["icon"]);
        // A missing icon sprite sets the image to null, so a reused widget does not keep the
        // previous item's icon.
        if(iconImage != null)
        {
            _icon.sprite = iconImage;
        }
        else
        {
            _icon.sprite = null;
        }

        var button = GetComponent<Button>();
        button.onClick.RemoveAllListeners();
        // The listener is replaced so that a reused widget reports only the latest item.
        button.onClick.AddListener(delegate () { callback.Invoke(_item); });
        button.interactable = true;

        _pip.SetActive(false);
    }

    public void SetPip(bool set)
    {
        _pip.SetActive(set);
    }

    private Sprite LoadIcon(string icon)
    {
        return Resources.Load<Sprite>(icon);
    }
}
