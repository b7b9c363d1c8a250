/*
 * Shows the talent tree, its link lines and the player's skill points, and spends a point to
 * unlock a node. Nodes are found once, by matching each key of SkillTreeTuning["SkillTree"] to a
 * child with the same name. Each refresh hands every node its key and the tooltip callback.
 * Tapping a node opens the tooltip with UnlockNode as its action, which checks points, runs the
 * unlock command and refreshes the screen and header. A node's link lines turn solid once that
 * node has an unlocked tier.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SkillTreeScreen : UIScreenWithBack
{
    Dictionary<string, SkillTreeNode> _nodes;
    /// <summary>
    /// Keys are passed to PlayerTree.GetUnlockedTier, except "center", which depends on three other
    /// nodes.
    /// </summary>
    Dictionary<string, List<Image>> _links = new Dictionary<string, List<Image>>();

    SkillTreeTooltip _tooltip;

    public Sprite LineDotted;
    public Sprite LineSolid;

    public override void OnInit()
    {
        _links["1-hand"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_1-hand"),
        };

        _links["chest"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_chest1"),
            UnityInterface.FindChild<Image>(gameObject, "link_chest2"),
            UnityInterface.FindChild<Image>(gameObject, "link_chest3"),
        };

        _links["pants"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_pants"),
        };

        _links["boots"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_boots"),
        };

        _links["head"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_head"),
        };

        _links["gloves"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_gloves"),
        };

        _links["center"] = new List<Image>()
        {
            UnityInterface.FindChild<Image>(gameObject, "link_center1"),
            UnityInterface.FindChild<Image>(gameObject, "link_center2"),
            UnityInterface.FindChild<Image>(gameObject, "link_center3"),
            UnityInterface.FindChild<Image>(gameObject, "link_center4"),
            UnityInterface.FindChild<Image>(gameObject, "link_center5"),
        };

        _tooltip = UnityInterface.FindChild<SkillTreeTooltip>(gameObject, "tooltip");
    }

    public override void OnPush(object data)
    {
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        _tooltip.Hide();

        CacheNodes();

        foreach (KeyValuePair<string, SkillTreeNode> kv in _nodes)
        {
            // Every node is re-bound on each refresh, so the nodes pick up state changes after an
            // unlock.
            kv.Value.SetSkillTreeInfo(kv.Key, OnShowTooltip);
        }

        int skillPoints = Inventory.Get("skillpoint");
        UnityInterface.FindChild<CurrencyEntry>(gameObject, "SkillPoints").SetCurrency(skillPoints);

        RefreshLinks();
    }

    void RefreshLinks()
    {
        foreach (KeyValuePair<string, List<Image>> kv in _links)
        {
            string node = kv.Key;

            bool visible = false;

            if (node == "center")
            {
                // All three of boots, head and gloves must be past tier 0. With boots and head
                // unlocked but gloves still locked, all five center links stay dotted.
                visible = PlayerTree.GetUnlockedTier("boots") > 0 && PlayerTree.GetUnlockedTier("head") > 0 && PlayerTree.GetUnlockedTier("gloves") > 0;
            }
            else
            {
                visible = PlayerTree.GetUnlockedTier(node) > 0;
            }

            List<Image> images = kv.Value;
            for (int i = 0; i < images.Count; ++i)
            {
                if (visible)
                {
                    SetSpriteRecursively(images[i], LineSolid, false);
                }
                else
                {
                    // Dotted lines are tiled so the dot pattern repeats along the line; solid
                    // lines are stretched as simple sprites.
                    SetSpriteRecursively(images[i], LineDotted, true);
                }
            }
        }
    }

    /// <summary>
    /// A child without an Image component stops the recursion on that branch, so its own children
    /// are not updated.
    /// </summary>
    void SetSpriteRecursively(Image img, Sprite sprite, bool tiled)
    {
        img.sprite = sprite;
        img.type = tiled ? Image.Type.Tiled : Image.Type.Simple;

        for (int i = 0; i < img.transform.childCount; ++i)
        {
            Image childImage = img.transform.GetChild(i).GetComponent<Image>();

            if (childImage != null)
            {
                SetSpriteRecursively(childImage, sprite, tiled);
            }
        }
    }

    void CacheNodes()
    {
        if (_nodes == null)
        {
            _nodes = new Dictionary<string, SkillTreeNode>();

            JObject skilltree = (JObject)BoardLogic.SkillTreeTuning["SkillTree"];
            foreach (KeyValuePair<string, JToken> kv in skilltree)
            {
                SkillTreeNode node = UnityInterface.FindChild<SkillTreeNode>(gameObject, kv.Key);
                // Tuning keys with no matching child are skipped and get no widget.
                if (node != null)
                {
                    _nodes[kv.Key] = node;
                }
            }
        }
    }

    void OnShowTooltip(SkillTreeNode nodeWidget)
    {
        _tooltip.SetNode(nodeWidget, UnlockNode);
    }

    void UnlockNode(SkillTreeNode nodeWidget)
    {
        string node = nodeWidget.GetNode();

        int skillPoints = Inventory.Get("skillpoint");

        // Only checks for at least one point; any further cost is up to the unlock command.
        if (skillPoints <= 0)
        {
            ScreenManager.Instance.MsgBoxOk("TALENT POINTS", "You don't have enough Talent Points <sprite name=\"skill\">.\n\nContinue to play Campaign to level up and get more!", null);
            return;
        }

        ScreenManager.Audio.presentation.presUnlockGen.Play();

        Commands.UnlockSkillNode(node);

        nodeWidget.PlayAnim();

        // Refreshing after the command updates the point count, the node states and the link lines
        // for the new tier.
        OnRefresh();

        ScreenManager.Instance.RefreshHeader();
    }
}
