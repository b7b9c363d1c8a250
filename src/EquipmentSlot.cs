/*
 * Renders one player equipment slot as a button. Its background sprite shows the slot's state:
 * locked, empty with or without an item to equip, or filled by a common or rare item. A filled
 * slot also shows the item's icon on top. Clicks report the slot name through the given callback.
 * A pip marks slots flagged for attention outside the tutorial.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentSlot : MonoBehaviour
{
    public delegate void Callback(string slot);

    public Sprite CommonSlot;
    public Sprite RareSlot;
    public Sprite LockedSlot;
    public Sprite EmptySlot;
    public Sprite EmptyNothingToEquip;

    private GameObject _pip;
    private Button _button;
    private Image _bg;
    private Image _image;

    private string _slot;

    public void SetSlot(string slot, Callback callback)
    {
        _slot = slot;

        // The pip reference marks whether child lookups have been done, so they run on the first
        // SetSlot only.
        if (_pip == null)
        {
            _button = GetComponent<Button>();
            _pip = (GameObject)UnityInterface.FindChild(gameObject, "pip");
            _bg = UnityInterface.FindChild<Image>(gameObject, "bg");
            _image = UnityInterface.FindChild<Image>(gameObject, "Image");
        }

        // Replacing the listeners, rather than adding one, keeps a single callback on a reused
        // slot.
        _button.onClick.RemoveAllListeners();
        _button.onClick.AddListener(delegate () { callback.Invoke(_slot); });

        // The icon is hidden by default and shown again only when an item is equipped.
        _image.gameObject.SetActive(false);

        if(!Player.IsSlotUnlocked(slot))
        {
            _bg.sprite = LockedSlot;
        }
        else
        {
           var currEquipped = Player.GetItem(slot);
            // An empty string from Player.GetItem means nothing is equipped.
            if(currEquipped == "")
            {
                if (Player.HasItemToEquip(slot)) _bg.sprite = EmptySlot;
                else _bg.sprite = EmptyNothingToEquip;
            }
            else
            {
                var iconStr = Inventory.GetItemIcon(currEquipped);
                _image.sprite = LoadIcon(iconStr);
                _image.gameObject.SetActive(true);

                // Any rarity other than "rare" gets the common frame.
                if (Inventory.GetItemRarity(currEquipped) == "rare")
                {
                    _bg.sprite = RareSlot;
                }
                else
                {
                    _bg.sprite = CommonSlot;
                }
            }
        }

        _pip.SetActive(Pips.IsPlayerSlotPipped(slot) && !Pips.InTutorial());
    }

    private Sprite LoadIcon(string icon)
    {
        // Icon strings are Resources paths. Unity returns null when no sprite is found at that
        // path.
        return Resources.Load<Sprite>(icon);
    }
}
