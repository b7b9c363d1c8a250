/*
 * Plays a named dialogue sequence from DialogueTuning["Dialogue"]. Each line appears in the left
 * or right panel, with the speaker's unit model shown under that side's marker and the text typed
 * out letter by letter in Update. The side flips when the speaker changes; a new panel eases in
 * from below while an older one moves up, and any extra panel is hidden. OnButton either completes
 * the current text or advances; at the end, Close runs the completion callback once, destroys the
 * spawned models and hides the object. OnInit must run before StartDialogue.
 */
using UnityEngine;
using TMPro;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class DialogueScreen : MonoBehaviour 
{
    public delegate void OnCompleted();

#region UNITY OBJECTS
    /// <summary>
    /// Letters revealed per second.
    /// </summary>
    public int LetterVelocity = 100;
    /// <summary>
    /// Seconds taken by each panel ease.
    /// </summary>
    public float ScrollTime = 1;

    private GameObject _button;
    private GameObject _skipButton;
    private GameObject _rightUnitMarker;
    private GameObject _leftUnitMarker;

    /// <summary>
    /// Spawned unit models, reused across lines by type and destroyed on Close.
    /// </summary>
    private List<UnitEntry> _units = new List<UnitEntry>();

    private class UnitEntry
    {
        public string unitType;
        public GameObject obj;
        /// <summary>
        /// True while the model is shown under a marker; LoadObject clears it when it hides a
        /// marker's children.
        /// </summary>
        public bool inUse;
    }

    private class Panel
    {
        public RectTransform panel;
        public TextMeshProUGUI text;
        public TextMeshProUGUI name;
        public Utils.Ease ease;
        /// <summary>
        /// Marks the newest panel, which eases into the low slot; the older panel eases to the high
        /// slot.
        /// </summary>
        public bool low;
        public bool left;

        public Panel(RectTransform panel_, bool left_)
        {
            panel = panel_;
            left = left_;
            text = UnityInterface.FindChild<TextMeshProUGUI>(panel_.gameObject, "Dialogue/Text");
            name = UnityInterface.FindChild<TextMeshProUGUI>(panel_.gameObject, "Name");
        }
    }

    private Panel _leftPanel;
    private Panel _rightPanel;
    private Panel _currentPanel;
    /// <summary>
    /// Captured in OnInit from the panels' starting y positions, before any ease moves them.
    /// </summary>
    private float _lowPos;
    private float _highPos;

    private List<Panel> _activePanels = new List<Panel>(3);
    private List<Panel> _allPanels = new List<Panel>(4);

    private enum State
    {
        None,
        Moving,
        Text
    }
#endregion

#region CLIENT DATA
    private JArray _sequence;
    private int _currentDialogue;

    private bool _left;
    private string _currentText;
    /// <summary>
    /// Kept as a float so fractional progress carries between frames: at 100 letters per second, a
    /// 0.016 s frame adds 1.6.
    /// </summary>
    private float _currentLetter;
    /// <summary>
    /// Speaker key of the previous line (or its unit), used to detect a change of speaker.
    /// </summary>
    private string _lastCharacter;

    private OnCompleted _onCompleted;
    
    private const int UI3D_LAYER = 10;
#endregion

#region INTERFACE
    public void OnInit()
    {
        _rightUnitMarker = (GameObject)UnityInterface.FindChild(gameObject, "Right/UnitMarker");
        _leftUnitMarker = (GameObject)UnityInterface.FindChild(gameObject, "Left/UnitMarker");

        _rightPanel = new Panel(UnityInterface.FindChild<RectTransform>(gameObject, "Canvas/RightPanel"), false);
        _leftPanel = new Panel(UnityInterface.FindChild<RectTransform>(gameObject, "Canvas/LeftPanel"), true);

        _allPanels.Add(_rightPanel);
        _allPanels.Add(_leftPanel);

        _lowPos = _leftPanel.panel.anchoredPosition.y;
        _highPos = _rightPanel.panel.anchoredPosition.y;
    }

    private State _state;
    void Update()
    {
        // While Moving, each active panel's y is taken from its ease every frame; the ease
        // callback switches to Text, which then advances the letters.
        switch(_state)
        {
            case State.Moving:
                for (int i = 0; i < _activePanels.Count; ++i)
                {
                    var tempPos = _activePanels[i].panel.anchoredPosition;
                    tempPos.y = _activePanels[i].ease.EaseIn();
                    _activePanels[i].panel.anchoredPosition = tempPos;
                }
                break;
            case State.Text:
            if (_currentText != null)
            {
                _currentLetter += Time.deltaTime * LetterVelocity;
                UpdateText();
            }
                break;
        }
    }

    public void StartDialogue(string sequenceName, OnCompleted onCompleted)
    {
        _onCompleted = onCompleted;
        // Every sequence starts on the left side.
        _left = true;

        _sequence = BoardLogic.DialogueTuning["Dialogue"][sequenceName] as JArray;

        // A missing or empty sequence closes at once, which still runs the completion callback.
        if (_sequence != null && _sequence.Count > 0)
        {
            // Clearing the list and hiding panels resets any layout left from a previous sequence.
            _activePanels.Clear();
            ShowHidePanels();

            _currentDialogue = 0;
            _lastCharacter = null;
            AddDialogueLine();
        }
        else
        {
            Close();
        }
    }

    private bool NextDialogue()
    {
        ++_currentDialogue;

        // Past the last line the sequence is cleared and false is returned, which makes OnButton
        // close.
        if (_currentDialogue >= _sequence.Count)
        {
            _sequence = null;
            _currentDialogue = 0;
            return false;
        }

        var dialogue = _sequence[_currentDialogue] as JObject;
        var unit = (string)dialogue["unit"];
        var speaker = Utils.JSONGet(dialogue, "speaker", unit);

        // The side flips only when the speaker differs from the previous line.
        if (_lastCharacter != null && _lastCharacter != speaker)
        {
            _left = !_left;
        }

        AddDialogueLine();

        return true;
    }

    private void AddDialogueLine()
    {
        // Keeps at most one older panel by hiding the one with the highest y. Panels at y 0 or
        // below are never chosen, and the loop then stops.
        while (_activePanels.Count > 1)
        {
            float highest = 0;
            var index = -1;
            for (var i = 0; i < _activePanels.Count; ++i)
            {
                var pos = _activePanels[i].panel.anchoredPosition.y;
                if (pos > highest)
                {
                    index = i;
                    highest = pos;
                }
            }

            if (index < 0)
                break;

            _activePanels[index].panel.gameObject.SetActive(false);
            _activePanels.RemoveAt(index);
        }

        if (_activePanels.Count > 0)
        {
            // The surviving panel is no longer the newest, so it eases from low to high.
            _activePanels[0].low = false;
        }
        _currentPanel = null;

        var shouldScroll = true;

        if( _left)
        {
            // If this side's panel is already showing, the same panel gets the new text in place
            // without moving.
            shouldScroll = !_activePanels.Contains(_leftPanel);
            _currentPanel = _leftPanel;
        }
        else
        {
            shouldScroll = !_activePanels.Contains(_rightPanel);
            _currentPanel = _rightPanel;
        }

        _currentPanel.panel.gameObject.SetActive(true);
        _currentPanel.low = true;
        // A panel that is already showing is not listed twice.
        if (shouldScroll)
            _activePanels.Add(_currentPanel);

        _currentPanel.panel.gameObject.SetActive(true);

        if (shouldScroll)
        {
            _state = State.Moving;
            for (var i = 0; i < _activePanels.Count; ++i)
            {
                var panel = _activePanels[i];
                if (panel.low)
                {
                    // The new panel rises by one slot height into the low slot: with low 100 and
                    // high 300 it eases from -100 to 100, while the older one eases from 100 to
                    // 300.
                    panel.ease = new Utils.Ease(_lowPos - (_highPos - _lowPos), _lowPos, ScrollTime, delegate ()
                    {
                        _state = State.Text;
                    });
                }
                else
                {
                    panel.ease = new Utils.Ease(_lowPos, _highPos, ScrollTime, delegate()
                    {
                        _state = State.Text;
                    });
                }
            }
        }
        else
        {
            _state = State.Text;
        }

        // Filled after the state is set, so the new text starts typing once any ease finishes.
        PopulateDialogue(_sequence[_currentDialogue] as JObject);

        ScreenManager.Audio.gameplaySFX.hudSFX.dialogAppear.Play();
        // Running Update once applies the first positions and text straight away instead of
        // waiting a frame.
        Update();
    }

    private void PopulateDialogue(JObject dialogue)
    {
        var unit = (string)dialogue["unit"];
        var text = (string)dialogue["text"];
        if (text.IndexOf("<Playername>") >= 0)
        {
            // The placeholder is replaced with the player's name before typing starts.
            text = text.Replace("<Playername>", Player.GetName());
        }

        if (_currentPanel.left)
        {
            LoadObject(unit, _leftUnitMarker);
        }
        else
        {
            LoadObject(unit, _rightUnitMarker);
        }

        _currentLetter = 0;
        _currentText = text;   
                             
        string speaker;
        // The displayed name comes from the explicit speaker key, else the unit tuning's name,
        // else an empty string.
        if (dialogue["speaker"] != null)
        {
            speaker = (string)dialogue["speaker"];
        }
        else
        {
            var unitTuning = BoardLogic.Instance.GetUnitTuning(unit);
            speaker = unitTuning != null ? (string)unitTuning["name"] : "";
        }
        _currentPanel.name.SetText(speaker.ToUpper());
        // Recorded as NextDialogue reads it (the speaker key, else the unit), so it can tell a
        // speaker change.
        _lastCharacter = Utils.JSONGet(dialogue, "speaker", unit);

        UpdateText();
    }

    // Shows only panels that are active
    private void ShowHidePanels()
    {
        for (var i = 0; i < _allPanels.Count; ++i)
        {
            bool isActive = _activePanels.Contains(_allPanels[i]);
            _allPanels[i].panel.gameObject.SetActive(isActive);
        }
    }

    private void UpdateText()
    {
        if (_currentText == null)
        {
            return;
        }

        // The letter count is truncated: 12.7 shows 12 characters.
        var visible = (int)_currentLetter;
        if (visible >= _currentText.Length)
        {
            // Setting the full text and nulling _currentText marks the line as finished, which
            // OnButton checks.
            _currentPanel.text.SetText(_currentText);
            _currentText = null;
            return;
        }

        _currentPanel.text.SetText( _currentText.Substring(0, visible));
    }

    private void ClearUnits()
    {
        for(var i = 0; i < _units.Count; ++i)
        {
            Destroy(_units[i].obj);
        }
        _units.Clear();
    }

    /// <summary>
    /// Hides every model under the marker and releases its entry, then reuses a free cached model
    /// of the same type. Failing that, it spawns the unit's prefab, and the callback records the
    /// new model.
    /// </summary>
    private void LoadObject(string unitType, GameObject parent)
    {
        // Make sure all children are disabled.
        for (var i = 0; i < parent.transform.childCount; ++i)
        {
            var child = parent.transform.GetChild( i ).gameObject;
            child.SetActive( false );
            for( var j = 0; j < _units.Count; ++j )
            {
                if( _units[j].obj == child )
                {
                    _units[j].inUse = false;
                }
            }
        }

        // Look for an existing instance of the object
        var existingIndex = -1;
        for(var i = 0; i < _units.Count; ++i)
        {
            if( !_units[i].inUse && _units[i].unitType == unitType )
            {
                existingIndex = i;
                break;
            }
        }

        if( existingIndex >= 0 )
        {
            _units[existingIndex].inUse = true;
            var obj = _units[existingIndex].obj;
            obj.SetActive(true);
            obj.transform.SetParent(parent.transform, false);
            return;
        }

        UnityInterface.SpawnPrefab((string)BoardLogic.Instance.GetUnitTuning(unitType)["prefab"], 
            Vector3.zero, 
            Quaternion.identity,
            parent.transform, 
            delegate(object obj) { OnObjectSpawned(unitType, parent, obj);});
    }

    private void OnObjectSpawned(string unitType, GameObject parent, object obj)
    {
        // Sets UI mode when the model has an avatar, moves it to the 3D UI layer, resets its local
        // transform and records it as in use.
        var go = (GameObject)obj;
        go.transform.SetParent(parent.transform);

        var avatar = go.GetComponent<UnitAvatar>();
        if (avatar != null)
        {
            avatar.SetUIMode();
        }

        Utils.SetLayerRecursive(go, UI3D_LAYER);

        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;

        var unitEntry = new UnitEntry();
        unitEntry.inUse = true;
        unitEntry.obj = go;
        unitEntry.unitType = unitType;
        _units.Add(unitEntry);
    }

    public void OnButton()
    {
        // On button will be called if the user hit the Button or the Play Button
        // when we are beginning the intro.
        
        if (_sequence == null)
        {
            // We were starting the interface, jump straight to gameplay
            Close();
        }
        else
        {
            // If the text is done scrolling, move to the next text, otherwise show the
            // full text immediately.
            if (_currentText == null)
            {
                if (!NextDialogue())
                {
                    Close();
                }
            }
            else
            {
                // Jumping the letter count to the end shows the full line, which also marks it
                // finished.
                _currentLetter = _currentText.Length;
                UpdateText();
            }
        }
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void Close()
    {
        // The callback is cleared after it runs, so a second Close does not run it again.
        if (_onCompleted != null)
        {
            _onCompleted();
            _onCompleted = null;
        }

        ClearUnits();
        gameObject.SetActive(false);
    }

    public GameObject GetButton()
    {
        // Looked up once and cached on first request.
        if (_button == null)
        {
            _button = (GameObject)UnityInterface.FindChild(gameObject, "Canvas/Button");
        }
        return _button;
    }

    public GameObject GetSkipButton()
    {
        if(_skipButton == null)
        {
            _skipButton = (GameObject)UnityInterface.FindChild(gameObject, "Canvas/SkipButton");
        }
        return _skipButton;
    }
#endregion
}
