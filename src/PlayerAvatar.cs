/*
 * Dresses a 3D player model from a map of slot names to item ids, defaulting to the team
 * document's "player" entry. DressPlayer first picks an animator from the item in hand2, then
 * hand1, else "bare", and clears weapon mounts when a hand changes. It then processes each slot
 * whose item differs from the previous map: it resets the slot's props, hidden parts and default
 * materials, then applies the new item's weapon mount, or its materials, props and hidden parts.
 * RefreshPlayer passes the cached previous map so unchanged slots are skipped, re-caches the new
 * map, then sets the model's layer recursively.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class PlayerAvatar : MonoBehaviour {
    /// <summary>
    /// Layer applied to the whole model after each redress.
    /// </summary>
    private const int PLAYER_3D_LAYER = 11;

    /// <summary>
    /// Last equipment applied per slot. It starts empty, so the first RefreshPlayer call redresses
    /// every slot that has a value.
    /// </summary>
    private Dictionary<string, string> _currentEquipment = new Dictionary<string, string>();

    public GameObject Player;

    public void RefreshPlayer(JObject equipmentData = null) {
        DressPlayer(Player, equipmentData, _currentEquipment);
        // Caching must follow dressing, because DressPlayer compares against the previous map to
        // find changed slots.
        CachePlayerEquipment(equipmentData);

        UnityInterface.SetLayerRecursive(
            Player,
            PLAYER_3D_LAYER);
    }

    private void CachePlayerEquipment(JObject equipment) {
        if(equipment == null) {
            // Same fallback as DressPlayer, so the cache matches what was drawn.
            equipment = BoardLogic.TeamDoc["player"] as JObject;
        }

        _currentEquipment.Clear();
        foreach(var pair in equipment) {
            _currentEquipment[pair.Key] = (string)pair.Value;
        }
    }

    /// <summary>
    /// Without existingEquipment every old value is null, so each slot holding a string, including
    /// "", counts as changed and is redressed.
    /// </summary>
    public static void DressPlayer(object player, JObject equipmentData = null, Dictionary<string, string> existingEquipment = null) {
        if(equipmentData == null) {
            equipmentData = BoardLogic.TeamDoc["player"] as JObject;
        }

        bool animSet = false;

        // Animator priority is hand2, then hand1, then "bare"; an empty id or an item without an
        // "animator" entry falls through to the next choice.
        string h2 = (string)equipmentData["hand2"];
        if(h2 != "") {
            JObject item = BoardLogic.EquipmentTuning["Equipment"][h2] as JObject;
            if(item != null && item["animator"] != null) {
                UnityInterface.SetAnimator(player, (string)item["animator"]);
                animSet = true;
            }
        }
        if(!animSet) {
            string h1 = (string)equipmentData["hand1"];
            if(h1 != "") {
                JObject item = BoardLogic.EquipmentTuning["Equipment"][h1] as JObject;
                if(item != null && item["animator"] != null) {
                    UnityInterface.SetAnimator(player, (string)item["animator"]);
                    animSet = true;
                }
            }
        }
        if(!animSet) {
            UnityInterface.SetAnimator(player, "bare");
        }

        string newHand1 = (string)equipmentData["hand1"];
        string newHand2 = (string)equipmentData["hand2"];
        string oldHand1 = null;
        existingEquipment?.TryGetValue("hand1", out oldHand1);
        string oldHand2 = null;
        existingEquipment?.TryGetValue("hand2", out oldHand2);
        bool mountsCleared = false;
        // Mounts are touched only when at least one hand changed.
        if(newHand1 != oldHand1 || newHand2 != oldHand2) {
            // The same id in both hands counts as two-handed. If either the old or the new state
            // is two-handed, both mounts are emptied, and mountsCleared makes the loop below
            // re-add both hands.
            bool newTwoHanded = newHand1 == newHand2;
            bool oldTwoHanded = oldHand1 == oldHand2;

            if(newTwoHanded || oldTwoHanded) {
                mountsCleared = true;
                UnityInterface.AddWeapon(player, null,
                    true, 0, 0, 0, 0, 0, 0, 1);
                UnityInterface.AddWeapon(player, null,
                    false, 0, 0, 0, 0, 0, 0, 1);
            } else {
                // Otherwise only a changed hand is emptied, and only if it held something; an old
                // value of "" means there is nothing to remove.
                if(newHand1 != oldHand1 && oldHand1 != "") {
                    UnityInterface.AddWeapon(player, null,
                        true, 0, 0, 0, 0, 0, 0, 1);
                }
                if(newHand2 != oldHand2 && oldHand2 != "") {
                    UnityInterface.AddWeapon(player, null,
                        false, 0, 0, 0, 0, 0, 0, 1);
                }
            }
        }

        // Per-slot default materials, used to reset a slot before its new item is applied.
        JObject defaults = BoardLogic.EquipmentTuning["DefaultMat"] as JObject;

        foreach(var pair in equipmentData) {
            string newEquipment = (string)pair.Value;
            string oldEquipment = null;
            existingEquipment?.TryGetValue(pair.Key, out oldEquipment);
            // A hand is redressed even when unchanged if both weapon mounts were cleared above.
            if(newEquipment == oldEquipment && !(mountsCleared && (pair.Key == "hand1" || pair.Key == "hand2"))) {
                continue;
            }

            // Props are cleared, the slot is unhidden and default materials are restored before
            // the new item is applied. A slot that changes to empty is therefore left at its
            // defaults.
            UnityInterface.ClearProps(player, pair.Key);
            UnityInterface.UnhideSlot(player, pair.Key);

            // Reset this to default
            JObject slotDefaults = defaults[pair.Key] as JObject;
            if(slotDefaults != null) {
                foreach(var pair2 in slotDefaults) {
                    UnityInterface.ChangeMaterial(UnityInterface.FindChild(player, "avatar_base_default/" + pair2.Key), (string)pair2.Value);
                }
            }

            // An empty id leaves the slot reset to defaults with nothing added.
            if(newEquipment == "") {
                continue;
            }

            if(newEquipment == newHand1 && pair.Key == "hand2") {
                // Hand2 is the same as hand1, duh.
                continue;
            }

            JObject item = BoardLogic.EquipmentTuning["Equipment"][newEquipment] as JObject;
            if(item != null) {
                // Items with a "mount" block are attached as weapons; any other item uses its
                // "avatar" block to change materials, spawn props and hide parts for the slot.
                JObject weapon_mount = item["mount"] as JObject;
                if(weapon_mount != null) {
                    string icon = (string)item["icon"];
                    // The side flag passed to AddWeapon is true for hand1 and false for hand2. Any
                    // "left" key in the mount, whatever its value, sets it to false.
                    bool left = pair.Key == "hand1";

                    float x = Utils.JSONGet(weapon_mount, "x", 0f);
                    float y = Utils.JSONGet(weapon_mount, "y", 0f);
                    float z = Utils.JSONGet(weapon_mount, "z", 0f);
                    float rx = Utils.JSONGet(weapon_mount, "rx", 0f);
                    float ry = Utils.JSONGet(weapon_mount, "ry", 0f);
                    float rz = Utils.JSONGet(weapon_mount, "rz", 0f);
                    // Missing offsets and rotations default to 0, and a missing scale defaults to
                    // 1.
                    float s = Utils.JSONGet(weapon_mount, "s", 1f);
                    if(weapon_mount["left"] != null) {
                        left = false;
                    }
                    UnityInterface.AddWeapon(player, icon,
                        left,
                        x, y, z,
                        rx, ry, rz, s);
                } else {
                    JObject visuals = item["avatar"] as JObject;
                    if(visuals != null) {
                        JObject mat = visuals["mat"] as JObject;
                        if(mat != null) {
                            foreach(var pair2 in mat) {
                                UnityInterface.ChangeMaterial(UnityInterface.FindChild(player, "avatar_base_default/" + pair2.Key), (string)pair2.Value);
                            }
                        }
                        JArray props = visuals["props"] as JArray;
                        if(props != null) {
                            for(int i = 0; i < props.Count; ++i) {
                                UnityInterface.SpawnProp(player, pair.Key, (string)props[i]);
                            }
                        }
                        JArray hide = visuals["hide"] as JArray;
                        if(hide != null) {
                            for(int i = 0; i < hide.Count; ++i) {
                                // Hidden parts are registered under this slot; the UnhideSlot call
                                // at the slot's next redress acts on them.
                                UnityInterface.HideSubObject(player, pair.Key, UnityInterface.FindChild(player, "avatar_base_default/" + (string)hide[i]));
                            }
                        }
                    }
                }
            }
        }
    }
}
