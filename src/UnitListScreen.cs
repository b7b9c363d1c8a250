/*
 * Lists player units in two grids, owned and not yet found, using pooled UnitListWidget entries.
 * OnInit takes from unit tuning, in tuning order, the ids that have an "unlocked" key. OnRefresh
 * rebuilds both grids from the team document on each call. _units records, in display order, the
 * tuning index of every selectable entry, and these positions are what UnitScreen receives and
 * what OnButtonLeft and OnButtonRight step through. Selecting an entry plays a sound chosen by
 * ownership and pushes UnitScreen with the shared push data.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

// UnitListScreen — grid of player units (owned and not yet found) for selection.
// Populates UnitListWidget entries from tuning and the team document.

public class UnitListScreen : UIScreenWithBack
{
    public UnitListWidget UnitWidgetPrefab;

    private UIWidgetPool _pool;
    private GameObject _ownedUnitsGrid;
    private GameObject _notFoundUnitsGrid;
    private ScrollRect _scroller;
    /// <summary>
    /// Tuning unit ids that carry an "unlocked" key. Their positions index _ownedPlayerUnits and
    /// are the values stored in _units.
    /// </summary>
    private List<string> _validPlayerUnits = new List<string>(20);
    /// <summary>
    /// Tuning indexes of selectable widgets in display order: owned units first, then unowned units
    /// that crates can provide. A position in this list is the index passed to UnitScreen.
    /// </summary>
    private List<int> _units = new List<int>(20);
    /// <summary>
    /// A single instance reused for every push, so each selection overwrites its fields.
    /// </summary>
    private UnitScreen.PushData _unitScreenData = new UnitScreen.PushData();
    private bool[] _ownedPlayerUnits;
    /// <summary>
    /// Set in Unity's Start. Before that, OnRefresh schedules a second refresh one frame later and
    /// skips the scroller lock.
    /// </summary>
    private bool _started;
    private bool _pipped;

    public override void OnInit()
    {
        _pool = new UIWidgetPool(this.UnitWidgetPrefab.gameObject, 32);
        _scroller = UnityInterface.FindChild<ScrollRect>(this.gameObject, "Scroll View");
        GameObject grid = (GameObject)UnityInterface.FindChild(this.gameObject, "Scroll View/Viewport/Content");
        _ownedUnitsGrid = (GameObject)UnityInterface.FindChild(grid, "Owned");
        _notFoundUnitsGrid = (GameObject)UnityInterface.FindChild(grid, "NotFound");

        _validPlayerUnits.Clear();
        foreach (KeyValuePair<string, JToken> pair in (JObject)BoardLogic.UnitsTuning["Units"])
        {
            if (pair.Value["unlocked"] != null)
                _validPlayerUnits.Add(pair.Key);
        }
        _ownedPlayerUnits = new bool[_validPlayerUnits.Count];
    }

    public override void OnPush(object data) { }
    public override void OnPop() { }

    private void Start()
    {
        _started = true;
    }

    private void Clear(GameObject grid)
    {
        // The index moves only past children without a UnitListWidget, so the loop relies on
        // Return taking each widget out of this grid.
        for (int index = 0; index < grid.transform.childCount; )
        {
            Transform child = grid.transform.GetChild(index);
            if (child.GetComponent<UnitListWidget>() != null)
                this._pool.Return(child.gameObject);
            else
                ++index;
        }
    }

    private System.Collections.IEnumerator DelayedRefresh()
    {
        yield return null;
        this.OnRefresh();
    }

    public override void OnRefresh()
    {
        if (!_started)
            ScreenManager.Instance.StartCoroutine(DelayedRefresh());

        _pipped = Pips.IsUnitsPipped() && !Pips.InTutorial();

        Clear(_ownedUnitsGrid);
        Clear(_notFoundUnitsGrid);
        // Ownership flags are reset so units no longer in the team document are listed under not
        // found.
        Array.Clear(_ownedPlayerUnits, 0, _ownedPlayerUnits.Length);
        _units.Clear();

        using (IEnumerator<KeyValuePair<string, JToken>> enumerator = ((JObject)BoardLogic.TeamDoc["units"]).GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                KeyValuePair<string, JToken> unit = enumerator.Current;
                int indexOf = this._validPlayerUnits.IndexOf(unit.Key);
                // Team units missing from the tuning list are skipped and get no widget.
                if (indexOf >= 0)
                {
                    this._ownedPlayerUnits[indexOf] = true;
                    UnitListWidget widget = this._pool.Borrow(this._ownedUnitsGrid).GetComponent<UnitListWidget>();
                    // count is captured before the Add, so the callback passes this widget's own
                    // position in _units.
                    int count = this._units.Count;
                    widget.SetUnit(unit.Key, () => this.OnUnitSelected(count, unit.Key));
                    this._units.Add(indexOf);
                    widget.SetPip(this._pipped && Pips.IsUnitPipped(unit.Key));
                }
            }
        }

        for (int i = 0; i < this._validPlayerUnits.Count; ++i)
        {
            if (!this._ownedPlayerUnits[i])
            {
                UnitListWidget widget = this._pool.Borrow(this._notFoundUnitsGrid).GetComponent<UnitListWidget>();
                int index = i;
                int count = this._units.Count;
                string unitTypeId = this._validPlayerUnits[i];
                // Unowned units that crates cannot provide get a widget with no callback and are
                // left out of _units, so paging skips them.
                if (Crates.IsUnitAvailable(unitTypeId))
                {
                    widget.SetUnit(unitTypeId, () => this.OnUnitSelected(count, this._validPlayerUnits[index]));
                    this._units.Add(i);
                }
                else
                    widget.SetUnit(unitTypeId, null);
            }
        }

        // Scrolls back to the top after every rebuild.
        _scroller.verticalNormalizedPosition = 1f;

        if (this._started)
        {
            bool hasActiveTutorial = Tutorial.Instance.GetActiveTutorial() != null;
            // Scrolling is disabled while any tutorial is active.
            this._scroller.enabled = !hasActiveTutorial;
        }
    }

    /// <summary>
    /// Selects the unit at its position among the selectable entries; does nothing if the id is not
    /// selectable.
    /// </summary>
    public void OpenUnit(string unitId)
    {
        for (int i = 0; i < this._units.Count; ++i)
        {
            int index = this._units[i];
            if (this._validPlayerUnits[index] == unitId)
            {
                this.OnUnitSelected(i, unitId);
                break;
            }
        }
    }

    private void OnUnitSelected(int index, string unitId)
    {
        if (Inventory.HasUnit(unitId))
            ScreenManager.Audio.interfaceSFX.buttonselectunit.Play();
        else
            ScreenManager.Audio.interfaceSFX.buttonlocked.Play();

        this._unitScreenData.index = index;
        this._unitScreenData.unitType = unitId;
        ScreenManager.Instance.Push(ScreenManager.Instance.UnitScreen, this._unitScreenData);
    }

    public void OnButtonLeft(int index)
    {
        // Wraps around: stepping left from position 0 goes to the last selectable entry.
        --index;
        if (index < 0)
            index = this._units.Count - 1;

        this._unitScreenData.index = index;
        this._unitScreenData.unitType = this._validPlayerUnits[this._units[index]];
        // UnitScreen is popped and pushed again so it opens with the new push data.
        ScreenManager.Instance.Pop(ScreenManager.Instance.UnitScreen);
        ScreenManager.Instance.Push(ScreenManager.Instance.UnitScreen, this._unitScreenData);
    }

    public void OnButtonRight(int index)
    {
        ++index;
        // Wraps around: stepping right from the last entry returns to position 0.
        if (index >= this._units.Count)
            index = 0;

        this._unitScreenData.index = index;
        this._unitScreenData.unitType = this._validPlayerUnits[this._units[index]];
        ScreenManager.Instance.Pop(ScreenManager.Instance.UnitScreen);
        ScreenManager.Instance.Push(ScreenManager.Instance.UnitScreen, this._unitScreenData);
    }

    /// <summary>
    /// Searches only the owned grid, so a unit that is not owned returns null.
    /// </summary>
    public GameObject GetUnitButton(string unitId)
    {
        int childCount = _ownedUnitsGrid.transform.childCount;
        for (int i = 0; i < childCount; ++i)
        {
            UnitListWidget widget = _ownedUnitsGrid.transform.GetChild(i).GetComponent<UnitListWidget>();
            if (widget != null && widget.GetUnitType() == unitId)
                return widget.gameObject;
        }
        return null;
    }
}
