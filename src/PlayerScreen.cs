/*
 * Shows the player's equipment paperdoll and stats, and slides between the two views. OnRefresh
 * maps each slot key in the team document's "player" object to an EquipmentSlot child of the
 * paperdoll with the same name, and wires it to push the equipment screen. The toggle button
 * builds three eases, for the paperdoll, stats and player panels, which Update applies each frame
 * while _transition is set. The paperdoll ease's completion calls TransitionDone, which ends the
 * slide and hides the panel that is off screen. Both panels stay active for the length of a slide.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayerScreen : UIScreenWithBack
{
    public float TransitionTime = 0.5f;
    public float StatsX = 300;
    public float PlayerStatsX = -200;

    Dictionary<string, EquipmentSlot> _nodes;

    bool _statsMode;            // false == gear mode aka "paperdoll", true == stats mode

    RectTransform _paperdoll;
    RectTransform _stats;
    RectTransform _player;

    Utils.Ease _paperdollEase;
    Utils.Ease _statsEase;
    Utils.Ease _playerEase;

    StatsGroup _statsGroup;

    bool _transition = false;
    TextMeshProUGUI _statsButtonText;
    GameObject _skillTreePip;
    TextMeshProUGUI _playerName;

    void Update()
    {
        if (_transition)
        {
            // Only the x position is eased; each panel keeps its y.
            _paperdoll.anchoredPosition = new Vector2(_paperdollEase.EaseIn(), _paperdoll.anchoredPosition.y);
            _stats.anchoredPosition = new Vector2(_statsEase.EaseIn(), _stats.anchoredPosition.y);
            _player.anchoredPosition = new Vector2(_playerEase.EaseIn(), _player.anchoredPosition.y);
        }
    }

    public override void OnInit()
    {
        _paperdoll = UnityInterface.FindChild<RectTransform>(gameObject, "paperdoll");
        _stats = UnityInterface.FindChild<RectTransform>(gameObject, "PlayerStats");
        _player = UnityInterface.FindChild<RectTransform>(gameObject, "player");

        _statsButtonText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "StatsButton/text");

        _statsGroup = UnityInterface.FindChild<StatsGroup>(gameObject, "PlayerStats");

        _skillTreePip = (GameObject)UnityInterface.FindChild(gameObject, "SkillTreeButton/pip");

        _playerName = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "BannerBig/title");
        // With _statsMode false at start, this hides the stats panel so the screen opens in gear
        // mode.
        TransitionDone();
    }

    public override void OnPush(object data)
    {
        // The avatar is turned on at push; nothing here turns it off on pop.
        ScreenManager.Instance.PlayerAvatar.gameObject.SetActive(true);
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        CacheNodes();

        _playerName.SetText(Player.GetName().ToUpper());

        // A slot key added since the first refresh is cached now; CacheSlot skips slots it
        // cannot find, and those are left out.
        foreach (KeyValuePair<string, JToken> kv in (JObject)BoardLogic.TeamDoc["player"])
        {
            EquipmentSlot node;
            if (!_nodes.ContainsKey(kv.Key))
            {
                CacheSlot(kv.Key);
            }
            if (_nodes.TryGetValue(kv.Key, out node))
            {
                node.SetSlot(kv.Key, OnSlotSelected);
            }
        }

        UnityInterface.FindChild<ProgressBar>(gameObject, "ProgressBar").RefreshXP(-1);
        ScreenManager.Instance.PlayerAvatar.RefreshPlayer(null);

        _statsGroup.SetStats(Player.ConfigFromEquipment());

        RefreshStatsText();

        // The pip shows only when the talent tree is pipped and the player is not in the tutorial.
        _skillTreePip.SetActive(Pips.IsTalentTreePipped() && !Pips.InTutorial());
    }

    /// <summary>
    /// The equipment screen is pushed for locked slots too; only the sound differs.
    /// </summary>
    void OnSlotSelected(string slot)
    {
        if (Player.IsSlotUnlocked(slot))
        {
            ScreenManager.Audio.interfaceSFX.buttonselectgear.Play();
        }
        else
        {
            ScreenManager.Audio.interfaceSFX.buttonlocked.Play();
        }
        ScreenManager.Instance.Push(ScreenManager.Instance.EquipmentScreen, slot);
    }

    /// <summary>
    /// Built once from the slot keys present on the first refresh; OnRefresh caches slots added
    /// later.
    /// </summary>
    void CacheNodes()
    {
        if (_nodes == null)
        {
            _nodes = new Dictionary<string, EquipmentSlot>();

            foreach (KeyValuePair<string, JToken> kv in (JObject)BoardLogic.TeamDoc["player"])
            {
                CacheSlot(kv.Key);
            }
        }
    }

    void CacheSlot(string slot)
    {
        // The slot key is used as the child's name under the paperdoll.
        EquipmentSlot eq = UnityInterface.FindChild<EquipmentSlot>(_paperdoll.gameObject, slot);
        if (eq != null)
        {
            _nodes[slot] = eq;
        }
    }

    public void OnButtonSkillTree()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.SkillTreeScreen, null);
    }

    /// <summary>
    /// Jumps straight to gear mode with no slide, and stops any slide in progress.
    /// </summary>
    public void ForceOutfitMode()
    {
        _statsMode = false;
        TransitionDone();
        // The panels take the places the stats -> gear slide leaves them in.
        _paperdoll.gameObject.SetActive(true);
        _paperdoll.anchoredPosition = new Vector2(0, _paperdoll.anchoredPosition.y);
        _stats.anchoredPosition = new Vector2(2000, _stats.anchoredPosition.y);
        _player.anchoredPosition = new Vector2(0, _player.anchoredPosition.y);
        RefreshStatsText();
    }
    void TransitionDone()
    {
        if (_stats == null)
        {
            // Covers ForceOutfitMode being called before OnInit
            OnInit();
        }

        _transition = false;

        // This only hides the panel that is off screen. OnButtonToggleStats shows both panels
        // before a slide starts.
        if (_statsMode)
        {
            _paperdoll.gameObject.SetActive(false);
        }
        else
        {
            _stats.gameObject.SetActive(false);
        }
    }

    void RefreshStatsText()
    {
        _statsButtonText.SetText(_statsMode ? "ITEMS" : "STATS");
    }

    /// <summary>
    /// Each ease starts from the panel's current x, so toggling during a slide reverses from where
    /// the panels are. With the defaults, gear to stats moves the paperdoll to -2000, stats to 300
    /// and the player to -200.
    /// </summary>
    public void OnButtonToggleStats()       // onclick
    {
        if (_statsMode)
        {
            // Go from stats -> gear
            _paperdollEase = new Utils.Ease(_paperdoll.anchoredPosition.x, 0, TransitionTime, TransitionDone);
            _statsEase = new Utils.Ease(_stats.anchoredPosition.x, 2000, TransitionTime, null);
            _playerEase = new Utils.Ease(_player.anchoredPosition.x, 0, TransitionTime, null);
            _statsMode = false;
        }
        else
        {
            // Go from gear -> stats
            _paperdollEase = new Utils.Ease(_paperdoll.anchoredPosition.x, -2000, TransitionTime, TransitionDone);
            _statsEase = new Utils.Ease(_stats.anchoredPosition.x, StatsX, TransitionTime, null);
            _playerEase = new Utils.Ease(_player.anchoredPosition.x, PlayerStatsX, TransitionTime, null);
            _statsMode = true;
        }

        _transition = true;

        Update();       // fastest way to prevent visible jitter

        // Both panels are active so the incoming one is visible during the slide; TransitionDone
        // hides the outgoing one at the end.
        _stats.gameObject.SetActive(true);
        _paperdoll.gameObject.SetActive(true);

        RefreshStatsText();
    }
}
