/*
 * Lets the player pick, preview and equip an item for one outfit slot, which arrives as the push
 * data. OnRefresh gathers the currently equipped item plus every tuning entry whose first slot
 * matches, lays them out as pooled widgets in either a fixed grid or a scrolling grid, and keeps
 * _widgets mapping each item id to its cell, with "" meaning the empty "none" cell. Tapping a
 * widget or the unequip button routes through SelectWidget(string). That method moves the
 * selection markers, previews the choice on a cloned player document, and updates the info panel
 * and the locked and equip-button state. OnButtonEquip then commits _selectedItem and pops the
 * screen.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentScreen : UIScreenWithBack
{
    public EquipmentWidget EquipmentWidgetPrefab;
    public EquipmentWidgetNotFound EquipmentWidgetNotFoundPrefab;
    public Vector2 PlayerHeadPos = new Vector2(-182, 300);
    public Vector2 PlayerChestPos = new Vector2(-182, 300);
    public Vector2 PlayerHandsPos = new Vector2(-182, 300);
    public Vector2 PlayerLegsPos = new Vector2(-182, 300);
    public Vector2 PlayerFeetPos = new Vector2(-182, 300);
    public Vector2 PlayerMainHandPos = new Vector2(-182, 300);
    public Vector2 PlayerOffHandPos = new Vector2(-182, 300);
    public Vector2 PlayerTrinketPos = new Vector2(-182, 300);
    public Color ColorPreview = new Color(0, 0, 1);
    public Color ColorEquipped = new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Pool for selectable widgets; _notFoundPool holds widgets for items missing from the team's
    /// equipment document, and Clear returns each child to the pool matching its component.
    /// </summary>
    UIWidgetPool _pool;
    UIWidgetPool _notFoundPool;
    ScrollRect _scroller;
    GridLayoutGroup _scrollingGrid;
    GridLayoutGroup _noScrollGrid;
    RectTransform _player;
    Transform _selectionFront;
    Transform _selectionBack;
    Transform _equippedBanner;
    Transform _scrollingNone;
    Transform _noScrollingNone;
    TextMeshProUGUI _infoName;
    TextMeshProUGUI _infoStatus;
    TextMeshProUGUI _infoDescription;
    TextMeshProUGUI _infoModsText;
    GameObject _infoMods;
    GameObject _infoSkill;
    SkillName _infoSkillName;

    GameObject _lockedSlot;
    TextMeshProUGUI _lockedSlotTitle;
    TextMeshProUGUI _lockedSlotText;
    GameObject _equipButton;

    /// <summary>
    /// True when there are more than 10 items, which picks the scrolling grid over the fixed one.
    /// </summary>
    bool _useScrolling;
    /// <summary>
    /// Item id currently previewed; "" means the slot would be emptied.
    /// </summary>
    string _selectedItem;
    string _slot;
    List<string> _items = new List<string>(32);
    /// <summary>
    /// Item id to grid cell, rebuilt on every refresh; the "" key is set to the active grid's
    /// "none" cell so unequip previews have a target.
    /// </summary>
    Dictionary<string, Transform> _widgets = new Dictionary<string, Transform>();
    /// <summary>
    /// Captured once per push so the pip markers stay consistent across refreshes and OnPop knows
    /// whether to clear them.
    /// </summary>
    bool _pipped;

    public override void OnInit()
    {
        _pool = new UIWidgetPool(EquipmentWidgetPrefab.gameObject, 32);
        _notFoundPool = new UIWidgetPool(EquipmentWidgetNotFoundPrefab.gameObject, 32);
        _scrollingGrid = UnityInterface.FindChild<GridLayoutGroup>(gameObject, "scroll/Viewport/Content");
        _scroller = UnityInterface.FindChild<ScrollRect>(gameObject, "scroll");
        _noScrollGrid = UnityInterface.FindChild<GridLayoutGroup>(gameObject, "noscroll");
        _scrollingNone = UnityInterface.FindChild<Transform>(_scrollingGrid.gameObject, "EquipNone");
        _noScrollingNone = UnityInterface.FindChild<Transform>(_noScrollGrid.gameObject, "EquipNone");
        _selectionFront = UnityInterface.FindChild<Transform>(gameObject, "SelectedFront");
        _selectionBack = UnityInterface.FindChild<Transform>(gameObject, "SelectedBack");
        _equippedBanner = UnityInterface.FindChild<Transform>(gameObject, "Equipped");
        _player = UnityInterface.FindChild<RectTransform>(gameObject, "Player");

        GameObject info = (GameObject)UnityInterface.FindChild(gameObject, "Info");
        _infoName = UnityInterface.FindChild<TextMeshProUGUI>(info, "Name");
        _infoStatus = UnityInterface.FindChild<TextMeshProUGUI>(info, "Status");
        _infoDescription = UnityInterface.FindChild<TextMeshProUGUI>(info, "Description");
        _infoName = UnityInterface.FindChild<TextMeshProUGUI>(info, "Name");
        _infoMods = (GameObject)UnityInterface.FindChild(info, "Mods");
        _infoModsText = UnityInterface.FindChild<TextMeshProUGUI>(_infoMods, "text");
        _infoSkill = (GameObject)UnityInterface.FindChild(info, "Skill");
        _infoSkillName = UnityInterface.FindChild<SkillName>(_infoSkill, "SkillName");

        _lockedSlot = (GameObject)UnityInterface.FindChild(gameObject, "Locked");
        _lockedSlotTitle = UnityInterface.FindChild<TextMeshProUGUI>(_lockedSlot, "title");
        _lockedSlotText = UnityInterface.FindChild<TextMeshProUGUI>(_lockedSlot, "text");
        _equipButton = (GameObject)UnityInterface.FindChild(gameObject, "EquipButton");
    }

    public override void OnPush(object data)
    {
        // A null payload becomes "", which matches no position case in AdjustPlayerPos and so uses
        // its default.
        if (data == null)
        {
            _slot = "";
        }
        else
        {
            _slot = (string)data;
        }

        ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(true);
        _pipped = Pips.IsPlayerSlotPipped(_slot);
    }

    public override void OnPop()
    {
        // Resets the flag before clearing, so only the first pop after a pipped push clears that
        // slot's pips.
        if (_pipped)
        {
            _pipped = false;
            Commands.ClearItemsPip(_slot);
        }
    }

    public override void OnRefresh()
    {
        _items.Clear();
        _widgets.Clear();

        _useScrolling = false;
        // Parks the selection markers on the fixed grid's "none" cell before the grids are
        // emptied, so they are not left under widgets going back to a pool.
        SelectWidget(_noScrollingNone);
        Clear(_noScrollGrid);
        Clear(_scrollingGrid);
        _scrollingGrid.gameObject.SetActive(false);
        _noScrollGrid.gameObject.SetActive(false);

        // When the slot is locked, this message and the hidden equip button stand, because
        // SelectWidget only changes lock state for unlocked slots.
        bool unlocked = Player.IsSlotUnlocked(_slot);
        _lockedSlot.SetActive(!unlocked);
        _equipButton.SetActive(unlocked);
        if (!unlocked)
        {
            _lockedSlotText.SetText("Use Talent points in your Talent Tree to unlock Outfit slots");
            _lockedSlotTitle.SetText("OUTFIT SLOT LOCKED");
        }

        AdjustPlayerPos();

        var selectedItem = Player.GetItem(_slot);
        // The equipped item is added first so it leads the list; the Contains check below keeps it
        // from appearing twice when tuning also lists it.
        if (selectedItem != "")
        {
            _items.Add(selectedItem);
        }

        foreach (var token in BoardLogic.EquipmentTuning["Equipment"] as JObject)
        {
            // Only the first entry of "slots" is compared, so an item listing several slots shows
            // up only under its first.
            string equipSlot = (string)(token.Value["slots"] as JArray)[0];
            if (equipSlot == _slot)
            {
                if (!_items.Contains(token.Key))
                {
                    _items.Add(token.Key);
                }
            }
        }

        _useScrolling = _items.Count > 10;
        GameObject parent = _useScrolling ? _scrollingGrid.gameObject : _noScrollGrid.gameObject;

        JObject shop = BoardLogic.TeamDoc["equipment"] as JObject;
        for (int i = 0; i < _items.Count; i++)
        {
            GameObject widget;
            // Items absent from the team's equipment document get a widget with no selection
            // callback, so tapping them cannot preview them, but they are still mapped in
            // _widgets.
            if (shop[_items[i]] == null)
            {
                widget = _notFoundPool.Borrow(parent);
                widget.GetComponent<EquipmentWidgetNotFound>().SetEquipment(_items[i]);
            } 
            else
            {
                widget = _pool.Borrow(parent);
                var equipmentWidget = widget.GetComponent<EquipmentWidget>();
                equipmentWidget.SetEquipment(_items[i], OnEquipmentSelected);
                // A pip shows only if the slot was pipped at push time, no tutorial is running,
                // and the item itself is pipped.
                bool pip = _pipped && (!Pips.InTutorial() && Pips.IsItemPipped(_items[i]));
                equipmentWidget.SetPip(pip);
            }
            
            _widgets[_items[i]] = widget.transform;
        }

        if (_useScrolling)
        {
            _widgets[""] = _scrollingNone;
            _scrollingGrid.constraint = GridLayoutGroup.Constraint.FixedColumnCount;
            var itemCount = _items.Count + 1; // first cell is "none"
            // Fixed column count of ceil(cells / 3) gives three rows; for example 11 items plus
            // the none cell is 12 cells, so 4 columns, while 13 items is 14 cells, so 4 + 1 = 5
            // columns.
            _scrollingGrid.constraintCount = (itemCount / 3) + ((itemCount % 3) > 0 ? 1 : 0);
            _scrollingGrid.gameObject.SetActive(true);
        }
        else
        {
            _widgets[""] = _noScrollingNone;
            _noScrollGrid.gameObject.SetActive(true);
        }

        // Must run after the "" key is set above, because an empty slot makes selectedItem "" and
        // it is looked up in _widgets.
        SelectWidget(selectedItem);
        // The banner marks the item actually equipped, or the none cell when nothing is,
        // independent of later previews.
        _equippedBanner.SetParent(_widgets[selectedItem], false);

        var inTutorial = Tutorial.Instance.GetActiveTutorial() != null;
        // Scrolling is turned off while any tutorial is active.
        _scroller.enabled = !inTutorial;
    }

    void AdjustPlayerPos()
    {
        // Fallback for any slot name not matched below, including "".
        Vector2 pos = new Vector2(-182, 248);
        switch (_slot)
        {
            case "head":
                pos = PlayerHeadPos;
                break;
            case "chest":
                pos = PlayerChestPos;
                break;
            case "pants":
                pos = PlayerLegsPos;
                break;
            case "boots":
                pos = PlayerFeetPos;
                break;
            case "gloves":
                pos = PlayerHandsPos;
                break;
            case "trinket":
                pos = PlayerTrinketPos;
                break;
            case "hand1":
                pos = PlayerMainHandPos;
                break;
            case "hand2":
                pos = PlayerOffHandPos;
                break;
        }
        _player.anchoredPosition = pos;
    }

    void OnEquipmentSelected(string item)
    {
        SelectWidget(item);
    }

    public void OnButtonUnequip()
    {
        SelectWidget("");
    }

    /// <summary>
    /// "" in _selectedItem means the none cell was chosen, so the slot is emptied instead of
    /// equipping an item.
    /// </summary>
    public void OnButtonEquip()
    {
        if (_selectedItem == "")
        {
            Commands.UnequipSlot(_slot);
        }
        else
        {
            Commands.EquipItem(_selectedItem);
        }
        ScreenManager.Instance.Pop(this);
    }

    void SelectWidget(string item)
    {
        // Plays on every selection, including the one OnRefresh makes at the start.
        ScreenManager.Audio.presentation.presGearEquip.Play();

        SelectWidget(_widgets[item]);

        var playerItem = Player.GetItem(_slot);
        // Works on a deep copy so the preview changes only what the avatar shows and leaves the
        // team document untouched until OnButtonEquip commits.
        var doc = BoardLogic.TeamDoc["player"].DeepClone() as JObject;
        if (item == "")
        {
            // Choosing none with the slot already empty leaves the copy as it is.
            if (playerItem != "")
            {
                Player.UnequipItemInternal(playerItem, doc);
            }
        } 
        else
        {
            Player.EquipItemInternal(item, doc);
        }
        ScreenManager.Instance.PlayerAvatar.RefreshPlayer(doc);
        
        _selectedItem = item;

        UpdateInfoPanel(item);

        if (Player.IsSlotUnlocked(_slot))
        {
            // An unlocked slot can still hold an item that is not equipable; that case reuses the
            // locked panel with item-specific text and hides the equip button.
            if (item != "" && !Player.IsItemEquipable(item))
            {
                _lockedSlot.SetActive(true);
                _lockedSlotText.SetText("Use Talent points in your Talent Tree to equip rare items");
                _lockedSlotTitle.SetText("THIS ITEM IS LOCKED");
                _equipButton.SetActive(false);
            }
            else
            {
                _lockedSlot.SetActive(false);
                // Re-selecting the item already worn hides the button, since equipping it would
                // change nothing.
                if (item == playerItem)
                {
                    _equipButton.SetActive(false);
                }
                else
                {
                    _equipButton.SetActive(true);
                }
            }
        }
    }

    void SelectWidget(Transform widget)
    {
        _selectionFront.SetParent(widget, false);
        _selectionBack.SetParent(widget, false);
        // Back marker goes behind the widget's content, and the banner is pushed to the front so
        // markers never cover it.
        _selectionBack.SetAsFirstSibling();
        _equippedBanner.SetAsLastSibling();
    }

    void UpdateInfoPanel(string item)
    {
        if (item == "")
        {
            _infoName.SetText("NONE");
            _infoDescription.gameObject.SetActive(false);
            _infoMods.SetActive(false);
            _infoSkill.SetActive(false);
        }
        else
        {
            var equip = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
            var name = (string)equip["name"];
            var desc = (string)equip["desc"];
            _infoName.SetText(name.ToUpper());
            _infoDescription.gameObject.SetActive(true);
            _infoDescription.SetText(desc);

            var stats = equip["stats"] as JObject;
            var statsFound = false;
            if (stats != null)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var stat in stats)
                {
                    // Move values are divided by 10 with integer division, so 25 shows as 2 and 5
                    // shows as 0, which is then skipped as a zero amount.
                    var amount = (int)stat.Value;
                    if (stat.Key == "move")
                    {
                        amount /= 10;
                    }
                    if (amount != 0)
                    {
                        // Zero is already excluded, so this adds "+" only to positive amounts,
                        // while negatives carry their own sign.
                        if (amount >= 0)
                        {
                            sb.Append("+");
                        }
                        sb.Append(amount);
                        sb.Append(" ");
                        sb.Append(GetStatName(stat.Key));
                        sb.Append("\n");
                        statsFound = true;
                    }
                }
                _infoModsText.SetText(sb.ToString());
            }
            // With no stats object the text keeps its previous content, but the mods block is
            // hidden because statsFound stays false.
            _infoMods.SetActive(statsFound);

            var skill = equip["skill"] as JObject;
            _infoSkill.SetActive(skill != null);
            if (skill != null)
            {
                _infoSkillName.SetSkill(skill);
            }
        }

        // Status compares against the real equipped item, not the preview copy, so a previewed
        // item reads PREVIEW.
        if (item == Player.GetItem(_slot))
        {
            _infoStatus.SetText("EQUIPPED");
            _infoStatus.color = ColorEquipped;
        }
        else
        {
            _infoStatus.SetText("PREVIEW");
            _infoStatus.color = ColorPreview;
        }
    }

    string GetStatName(string statId)
    {
        switch (statId)
        {
            case "health":
                return "Health";
            // Both damage bounds map to the same label, so an item with both shows two "Damage"
            // lines.
            case "mindmg":
            case "maxdmg":
                return "Damage";
            case "armor":
                return "Armor";
            case "move":
                return "Moves";
            case "attack":
                return "Range";
        }
        // Unknown stat ids are shown as the raw id.
        return statId;
    }

    void Clear(GridLayoutGroup grid)
    {
        int i = 0;
        // The index advances only past children of neither widget type, such as the "none" cell
        // and the selection markers; for a widget child the same index is checked again after
        // returning it, so the loop ends only once Return takes that child out of this grid.
        while (i < grid.transform.childCount)
        {
            var child = grid.transform.GetChild(i);
            if (child.GetComponent<EquipmentWidget>() != null)
            {
                _pool.Return(child.gameObject);
            }
            else if (child.GetComponent<EquipmentWidgetNotFound>() != null)
            {
                _notFoundPool.Return(child.gameObject);
            }
            else
            {
                i++;
            }
        }
    }
}
