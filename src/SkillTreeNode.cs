/*
 * One node in a skill tree. SetSkillTreeInfo records the node id, caches child widgets on first
 * use, and rebinds the button to pass this node to the caller's callback. It then styles the node
 * from player progress: a complete, upgraded, basic or locked frame, a tint, a tier counter, and a
 * pip when a point can be spent. The Animator is switched off by Start and OnAnimDone and switched
 * on by PlayAnim to run the unlock animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;
using Newtonsoft.Json.Linq;

public class SkillTreeNode : MonoBehaviour {
    /// <summary>
    /// The callback receives the clicked node, so one handler can serve many nodes and read which
    /// one was pressed through GetNode.
    /// </summary>
    public delegate void Callback(SkillTreeNode node);

    public Sprite FrameBasic;
    public Sprite FrameUpgraded;
    public Sprite FrameLocked;
    public Sprite FrameComplete;

    public Color UnlockedCommon = new Color(0f, 1f, 0f);
    public Color UnlockedRare = new Color(1f, 0f, 1f);
    /// <summary>
    /// Half grey at half opacity, used to tint locked icons.
    /// </summary>
    public Color IconDisabled = new Color(.5f, .5f, .5f, .5f);


    private TextMeshProUGUI _amount;
    private TextMeshProUGUI _name;
    private Image _textFrame;
    private Image _bg;
    private Image _highlight;
    private Image _icon;
    private string _node;
    private GameObject _pip;

    void Start() {
        // The Animator is disabled at start, so it runs only after PlayAnim enables it.
        OnAnimDone();
    }

    public void SetSkillTreeInfo(string node, Callback callback) {
        _node = node;

        var info = BoardLogic.SkillTreeTuning["SkillTree"][node] as JObject;
        string name = Utils.JSONGet(info, "name", "");

        int tier = PlayerTree.GetUnlockedTier(node);
        int maxTier = PlayerTree.GetMaxTier(node);
        bool areUnlocked = PlayerTree.ArePrerequisitesFilled(node);
        int level = PlayerTree.GetLevelRequired(node, -1);
        int currentLevel = PlayerLevel.Get();

        if(_amount == null) {
            _amount = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "amount");
            _name = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "name");
            _bg = UnityInterface.FindChild<Image>(gameObject, "bg");
            _textFrame = UnityInterface.FindChild<Image>(gameObject, "frame");
            _highlight = UnityInterface.FindChild<Image>(gameObject, "highlight");
            _icon = UnityInterface.FindChild<Image>(gameObject, "Image");
            _pip = (GameObject)UnityInterface.FindChild(gameObject, "pip");
        }

        Sprite bg = null;
        bool havePip = false;

        Button btn = GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        // Clearing listeners first leaves exactly one handler per call; the lambda captures this
        // node for the callback.
        btn.onClick.AddListener(() => callback(this));

        bool canPress = true;
        Color textFrameColor = Color.white;
        Color iconTint = Color.white;

        // Three states: a tier above 0 means upgraded or complete; tier 0 with prerequisites met
        // means available; anything else means locked.
        if(tier > 0) {
            // At tier 3 of 3, the node gets the complete frame, the UnlockedRare colour and the
            // text "3/3".
            if(tier >= maxTier) {
                bg = FrameComplete;
                textFrameColor = UnlockedRare;
            } else {
                if(level > currentLevel) {
                    bg = FrameUpgraded;
                    textFrameColor = UnlockedCommon;
                } else {
                    bg = FrameUpgraded;
                    textFrameColor = UnlockedCommon;
                    // The pip appears only when the player's level reaches the node's required
                    // level and at least one skillpoint is in inventory.
                    havePip = Inventory.Get("skillpoint") > 0;
                }
            }
            _amount.SetText(tier + "/" + maxTier);
            _textFrame.gameObject.SetActive(true);
        } else if(areUnlocked) {
            if(level > currentLevel) {
                bg = FrameBasic;
            } else {
                bg = FrameBasic;
                havePip = Inventory.Get("skillpoint") > 0;
            }
            // An available node with no tiers yet shows "0/" followed by its max tier.
            _amount.SetText("0/" + maxTier);
            _textFrame.gameObject.SetActive(true);
        } else {
            bg = FrameLocked;
            iconTint = IconDisabled;
            // Locked nodes show no counter and hide the text frame.
            _amount.SetText("");
            _textFrame.gameObject.SetActive(false);
        }

        _pip.SetActive(havePip);

        _bg.sprite = bg;
        // The frame colour tints the bg image; it stays white for available and locked nodes.
        _bg.color = textFrameColor;

        _icon.color = iconTint;

        btn.interactable = canPress;
    }

    public void ShowHighlight(bool show) {
        _highlight.gameObject.SetActive(show);
    }

    public string GetNode() {
        return _node;
    }

    public void PlayAnim() {
        Animator a = GetComponent<Animator>();
        if(a != null) {
            // The Animator is enabled before Play so the unlock animation can run; OnAnimDone
            // disables it again.
            a.enabled = true;
            a.Play("skill_node_unlock");
        }
    }

    IEnumerator StopAnim() {
        // Waits half a second of game time, then disables the Animator through OnAnimDone.
        float tEnd = Time.time + .5f;
        while(Time.time < tEnd) {
            yield return null;
        }

        OnAnimDone();
    }

    public void OnAnimDone() {
        Animator a = GetComponent<Animator>();
        if(a != null) {
            a.enabled = false;
        }
    }
}
