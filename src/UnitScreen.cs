/*
 * The detail screen for one unit type. OnPush chooses the unit, defaulting to Treant at index 0
 * when there is no data, and clears its pip. OnRefresh fills the name, stats, spawn cost and
 * locked overlay from the unit's tuning, and swaps the 3D model when the prefab changes.
 * OnObjectSpawned receives the model through the SpawnPrefab callback and places it on the unit
 * marker. OnInit's lookups must come before any refresh or Update.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;

public class UnitScreen : UIScreenWithBack
{
    private GameObject _unitMarker;
    private string _unitType;
    private int _unitIndex;
    private string _unitPrefab;
    private GameObject _unitGameObject;
    private StatsGroup _statsGroup;
    private TextMeshProUGUI _bannerTitle;
    private TextMeshProUGUI _spawnCostText;
    private GameObject _locked;
    private GameObject _golem;
    private TextMeshProUGUI _golemCounter;
    public Color UpgradeDisableColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    /// <summary>
    /// The layer given to the spawned model and all of its children.
    /// </summary>
    private const int UI3D_LAYER = 10;

    /// <summary>
    /// The payload for OnPush. index is the unit's position, which is passed back to UnitListScreen
    /// for left and right navigation.
    /// </summary>
    public class PushData
    {
        public int index;
        public string unitType;
    }

    private void Update()
    {
        RefreshGolem();
    }

    private void RefreshGolem()
    {
        if (_unitType == "Golem")
        {
            int secondsLeft = Inventory.SecondsToUnlockGolem();
            // At zero or below the counter hides and the screen manager is notified. This repeats
            // every frame while a golem is shown.
            if (secondsLeft > 0)
            {
                _golem.SetActive(true);
                _golemCounter.SetText("He'll be ready in " + Utils.FormatTime(secondsLeft));
            }
            else
            {
                ScreenManager.Instance.GolemReady();
                _golem.SetActive(false);
            }
        }
        else
        {
            _golem.SetActive(false);
        }
    }

    public string GetUnitType()
    {
        return _unitType;
    }

    public override void OnInit()
    {
        _unitMarker = (GameObject)UnityInterface.FindChild(gameObject, "RealUnit/UnitMarker");
        _statsGroup = UnityInterface.FindChild<StatsGroup>(gameObject, "StatsGroup");

        _bannerTitle = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Banner/title");
        _spawnCostText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "spawn/Text");
        _locked = (GameObject)UnityInterface.FindChild(gameObject, "Locked");
        _golem = (GameObject)UnityInterface.FindChild(gameObject, "GolemCounter");
        _golemCounter = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "GolemCounter/text");
    }

    public override void OnPush(object data)
    {
        // Null data falls back to Treant at index 0.
        if (data == null)
        {
            _unitType = "Treant";
            _unitIndex = 0;
        }
        else
        {
            PushData d = (PushData)data;
            _unitType = d.unitType;
            _unitIndex = d.index;
        }

        // Viewing a unit clears its attention pip.
        if (Pips.IsUnitPipped(_unitType))
        {
            Commands.ClearUnitPip(_unitType);
        }
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        JObject unitTuning = BoardLogic.Instance.GetUnitTuning(_unitType);
        string prefab = unitTuning["prefab"].Value<string>();
        LoadObject(prefab);

        _statsGroup.SetStats(unitTuning);

        var spawn = unitTuning["spawn"].Value<int>();
        _spawnCostText.SetText(spawn.ToString());

        var lvl = Inventory.GetUnitLevel(_unitType);

        var name = unitTuning["name"].Value<string>().ToUpper();
        _bannerTitle.SetText(name);

        var hasUnit = Inventory.HasUnit(_unitType);
        // Units the player does not own get the locked overlay.
        _locked.SetActive(!hasUnit);

        RefreshGolem();
    }

    private void LoadObject(string prefab)
    {
        // The same prefab keeps the existing model, so refreshing a Treant twice spawns it once.
        // Only a change destroys the old model and spawns the new one.
        if (prefab != _unitPrefab)
        {
            _unitPrefab = prefab;
            Object.Destroy(_unitGameObject);
            // The field is cleared at once, so nothing refers to the destroyed model until the
            // callback supplies the new one.
            _unitGameObject = null;
            UnityInterface.SpawnPrefab(prefab, Vector3.zero, Quaternion.identity, _unitMarker.transform, delegate (object obj)
            {
                // The lambda reads _unitMarker when the spawn completes and passes it as the
                // parent.
                this.OnObjectSpawned(this._unitMarker, obj);
            });
        }
    }

    private void OnObjectSpawned(GameObject parent, object obj)
    {
        _unitGameObject = (GameObject)obj;
        // Local position and rotation are reset after reparenting, so the model sits exactly on
        // the marker.
        _unitGameObject.transform.SetParent(parent.transform);

        var avatar = _unitGameObject.GetComponent<UnitAvatar>();
        if (avatar != null)
        {
            // A model with a UnitAvatar is switched to its UI mode.
            avatar.SetUIMode();
        }

        Utils.SetLayerRecursive(_unitGameObject, UI3D_LAYER);
        _unitGameObject.transform.localPosition = Vector3.zero;
        _unitGameObject.transform.localRotation = Quaternion.identity;
    }

    public void OnButtonLevelUp()
    {
        var xpCost = Inventory.GetUnitLevelUpCost(_unitType);
        // A level-up needs the "unitxp" inventory amount to reach the unit's cost. Otherwise a
        // message box shows and nothing changes.
        if (Inventory.Get("unitxp") < xpCost)
        {
            ScreenManager.Instance.MsgBoxOk("Not enough unit xp", "Purchase more at the marketplace", null);
            return;
        }

        Commands.LevelUpUnit(_unitType);
        // The screen is redrawn after the command so it shows the new state.
        OnRefresh();
    }

    public void OnButtonLeft()
    {
        // Navigation is handed to the unit list screen, which moves on from this index.
        ScreenManager.Instance.UnitListScreen.OnButtonLeft(_unitIndex);
    }

    public void OnButtonRight()
    {
        ScreenManager.Instance.UnitListScreen.OnButtonRight(_unitIndex);
    }
}
