/*
 * Bridges code that holds scene objects only as plain object handles to Unity. Each method casts
 * its handle back to GameObject, looks up a UnitAvatar, PlayerProps or UI component, and forwards
 * the call to it or to the GameBoard.Instance singleton. Unit action methods take completion
 * callbacks and call them at once when the avatar is missing, so a caller waiting on them still
 * moves on. Prefabs load synchronously from Resources, so each OnSpawned callback runs before
 * SpawnPrefab returns. The only shared state is the sRenderers buffer used by SetInvisible.
 */
using TMPro;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions.Must;
using UnityEngine.Rendering;
using UnityEngine.UI;
using Tile = UnityEngine.Vector2Int;

public static class UnityInterface
{
    public static float GetRealTime()
    {
        return Time.realtimeSinceStartup;
    }

    public static void Log(string str)
    {
        Debug.Log(str);
    }
    
    public delegate void OnSpawned(object obj);
    
    /// <summary>
    /// Resources.Load and Instantiate run synchronously, so the callback fires before this returns.
    /// On a failed load it receives null, which callers such as AttachProp must check.
    /// </summary>
    public static void SpawnPrefab(string prefabName, Vector3 pos, Quaternion q, Transform parent, OnSpawned callback)
    {
        var prefab = Resources.Load<GameObject>(prefabName);
        if (prefab != null)
        {
            var spawn = GameObject.Instantiate(prefab, pos, q, parent);
            callback?.Invoke(spawn);
        }
        else
        {
            Debug.Log("FAILED TO LOAD " + prefabName);
            callback?.Invoke(null);
        }
    }

    /// <summary>
    /// A null or empty name returns without invoking the callback at all. Otherwise the tile is
    /// converted to a world position, and the rotation is rotX about X and rotY about Y with no
    /// roll, spawned with no parent.
    /// </summary>
    public static void SpawnPrefab(string prefabName, int tileX, int tileY, float rotX, float rotY, OnSpawned callback)
    {
        if (!string.IsNullOrEmpty(prefabName))
        {
            Vector3 pos = GameBoard.Instance.Tile2World(tileX, tileY);
            Quaternion q = Quaternion.Euler(rotX, rotY, 0);
            SpawnPrefab(prefabName, pos, q, null, callback);
        }
    }

    public static void SetUnitDefaultRotation(object obj, float rotX, float rotY)
    {
        // A null handle casts to null and is skipped, but a handle that is not a GameObject throws
        // InvalidCastException; the same holds for every cast below.
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            Quaternion q = Quaternion.Euler(rotX, rotY, 0);
            unitAvatar.SetDefaultRotation(q);
        }
    }

    public static void SetLayerRecursive(object obj, int layer)
    {
        Utils.SetLayerRecursive((GameObject)obj, layer);
    }

    public static void DestroyObject(object obj)
    {
        GameObject.Destroy((GameObject)obj);
    }

    /// <summary>
    /// Returns null when no child matches; a null parent throws on the transform access.
    /// </summary>
    public static object FindChild(object parent, string childName)
    {
        Transform child = ((GameObject)parent).transform.Find(childName);
        return child != null ? child.gameObject : null;
    }

    public static T FindChild<T>(object parent, string childName) where T : class
    {
        Transform child = ((GameObject)parent).transform.Find(childName);
        GameObject childObject = child != null ? child.gameObject : null;
        // Null is returned both when the child is missing and when it lacks a T component.
        return childObject != null ? childObject.GetComponent<T>() : null;
    }

    public static void SetActive(object obj, bool active)
    {
        GameObject unit = (GameObject)obj;
        if (unit != null)
            unit.SetActive(active);
    }

    public static void ClearHighlights()
    {
        // Both highlight sets are cleared, unlike ClearSmallHighlights, which clears only the
        // small ones.
        GameBoard.Instance.ClearHighlights();
        GameBoard.Instance.ClearSmallHighlights();
    }

    public static void SpawnHighlight(int x, int y, float r, float g, float b, float a)
    {
        GameBoard.Instance.SpawnHighlight(x, y, r, g, b, a);
    }

    public static void SpawnSmallHighlight(int x1, int y1, int x2, int y2, float r, float g, float b, float a)
    {
        GameBoard.Instance.SpawnSmallHighlight(x1, y1, x2, y2, r, g, b, a);
    }
    public static void SpawnSmallHighlight(int x1, int y1, List<Tile> path, float r, float g, float b, float a)
    {
        GameBoard.Instance.SpawnSmallHighlight(x1, y1, path, r, g, b, a);
    }

    public static void FlashHighlights(List<Tile> flashing)
    {
        GameBoard.Instance.FlashHighlights(flashing);
    }

    public static void ClearSmallHighlights()
    {
        GameBoard.Instance.ClearSmallHighlights();
    }

    public static void SpawnSummonHighlight(bool strong, int x, int y, float r, float g, float b, float a)
    {
        GameBoard.Instance.SpawnSummonHighlights(strong, x, y, r, g, b, a);
    }

    public static void ClearSummonHighlights()
    {
        GameBoard.Instance.ClearSummonHighlights();
    }

    public delegate void UnitActionCallback();

    public static void GoTo(object obj, List<Tile> tiles, UnitActionCallback cb)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        // Without an avatar the callback runs immediately, so a turn sequence chained on it is not
        // left waiting.
        if (unitAvatar != null)
        {
            unitAvatar.GoTo(tiles, cb);
        }
        else
            cb?.Invoke();
    }
    
    public delegate bool UnitHitCallback();

    public static void Attack(object obj, object target, int tileX, int tileY, UnitActionCallback cb, UnitHitCallback hitCb)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        GameObject t = (GameObject)target;
        UnitAvatar targetAvatar = t != null ? t.GetComponent<UnitAvatar>() : null;
        
        // Both avatars are required here. If either is missing only cb runs, and hitCb is never
        // called.
        if (unitAvatar != null && targetAvatar != null)
        {
            unitAvatar.Attack(targetAvatar, cb, hitCb);
        }
        else
            cb?.Invoke();
    }

    public static void UseSkill(object obj, object target, bool friendly, int tileX, int tileY, UnitActionCallback cb,
        UnitHitCallback hitCb)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        GameObject t = (GameObject)target;
        UnitAvatar targetAvatar = t != null ? t.GetComponent<UnitAvatar>() : null;
        
        // Only the user's avatar is required; targetAvatar may be null, with the skill aimed at
        // tileX, tileY.
        if (unitAvatar != null)
        {
            unitAvatar.UseSkill(tileX, tileY, targetAvatar, friendly, cb, hitCb);
        }
        else
            cb?.Invoke();
    }

    public static void TakeHit(object obj, object giver, UnitActionCallback cb)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        GameObject g = (GameObject)giver;
        UnitAvatar giverAvatar = g != null ? g.GetComponent<UnitAvatar>() : null;
        // The giver is optional and reaches the avatar as null when absent; false is always passed
        // as the second argument.
        if (unitAvatar != null)
        {
            unitAvatar.TakeHit(giverAvatar, false, cb);
        }
        else
            cb?.Invoke();
    }

    public static void Die(object obj, object giver, UnitActionCallback cb)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        GameObject g = (GameObject)giver;
        UnitAvatar giverAvatar = g != null ? g.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            // Mirrors TakeHit: a missing giver is passed as null, and cb still runs when the dying
            // unit has no avatar.
            unitAvatar.Die(giverAvatar, false, cb);
        }
        else
            cb?.Invoke();
    }

    /// <summary>
    /// Moves the transform instantly without touching UnitAvatar, unlike TeleportUnit, which hands
    /// a world position and speed to the avatar.
    /// </summary>
    public static void Teleport(object obj, int x, int y)
    {
        GameObject unit = (GameObject)obj;
        Vector3 pos = GameBoard.Instance.Tile2World(x, y);
        if (unit != null)
        {
            unit.transform.position = pos;
        }
    }

    public static void TeleportUnit(object obj, int x, int y, float speed)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            Vector3 pos = GameBoard.Instance.Tile2World(x, y);
            unitAvatar.Teleport(pos, speed);
        }
    }

    public static void SetUnitInfo(object obj, int minDamage, int maxDamage, int health, int maxHealth, string skillIcon, int cooldown)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            unitAvatar.SetInfo(minDamage, maxDamage, health, maxHealth, skillIcon, cooldown);
        }
    }

    /// <summary>
    /// Returns its done argument unchanged whether or not an avatar was found, so a call can sit
    /// inside an expression.
    /// </summary>
    public static bool SetUnitsMovesDone(object obj, bool done)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            unitAvatar.SetMovesDone(done);
        }
        return done;
    }

    /// <summary>
    /// Returns whatever GameBoard creates for the avatar, or null when there is none. That returned
    /// handle is what RemovePersistentFX expects as fx.
    /// </summary>
    public static object AddPersistentFX(object obj, string type)
    {
        GameObject unit = (GameObject)obj;
        UnitAvatar unitAvatar = unit != null ? unit.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            return GameBoard.Instance.AddPersistentFX(unitAvatar, type);
        }
        return null;
    }

    public static void RemovePersistentFX(object unit, object fx)
    {
        GameObject u = (GameObject)unit;
        UnitAvatar unitAvatar = u != null ? u.GetComponent<UnitAvatar>() : null;
        if (unitAvatar != null)
        {
            unitAvatar.RemovePersistentFX((GameObject)fx);
        }
    }

    /// <summary>
    /// One buffer reused by every SetInvisible call to avoid allocating a list each time. It is
    /// cleared before each fill, so its contents only mean anything within a single call.
    /// </summary>
    static List<Renderer> sRenderers = new List<Renderer>();
    public static void SetInvisible(object unit, bool invisible)
    {
        GameObject u = (GameObject)unit;
        if (u == null)
        {
            return;
        }
        
        // The object's own renderers are set first, then the whole hierarchy from
        // GetComponentsInChildren, which by default skips inactive children.
        sRenderers.Clear();
        u.GetComponents(sRenderers);
        for (int i = 0; i < sRenderers.Count; ++i)
        {
            // Reading Renderer.material gives the renderer its own material instance, so other
            // objects sharing the source material keep their value.
            sRenderers[i].material.SetFloat("_Colormask", invisible ? 0 : 14);
        }
                        
        sRenderers.Clear();
        u.GetComponentsInChildren(sRenderers);
        for (int i = 0; i < sRenderers.Count; ++i)
        {
            sRenderers[i].material.SetFloat("_Colormask", invisible ? 0 : 14);
        }
    }

    public static void AddSpawnFX(int x, int y)
    {
        GameBoard.Instance.AddSpawnFX(x, y);
    }

    public static void AddOneShotFX(string fx, int x, int y)
    {
        GameBoard.Instance.AddOneShotFX(fx, x, y);
    }

    public delegate void OnEnvironmentLoaded();

    public static void LoadEnvironment(string sceneName, OnEnvironmentLoaded callback)
    {
        GameBoard.Instance.LoadEnvironment(sceneName, callback);
    }

    /// <summary>
    /// Only a SkinnedMeshRenderer on the object itself is changed. A missing material or renderer
    /// leaves the object unchanged, while a null obj throws.
    /// </summary>
    public static void ChangeMaterial(object obj, string materialName)
    {
        var material = Resources.Load<Material>(materialName);
        if (material != null)
        {
            var sr = ((GameObject)obj).GetComponent<SkinnedMeshRenderer>();
            if (sr != null)
            {
                sr.material = material;
            }
        }
    }

    public static void SpawnProp(object obj, string slot, string prop)
    {
        var spawnOn = (GameObject)obj;
        var props = spawnOn.GetComponent<PlayerProps>();
        // Without PlayerProps nothing is spawned. The prop is parented to spawnOn, and AttachProp
        // then resets its local transform.
        if (props != null)
        {
            SpawnPrefab(prop, Vector3.zero, Quaternion.identity, spawnOn.transform, (o) =>
            {
                AttachProp(props, slot, o);
            });
        }
    }

    static void AttachProp(PlayerProps playerProps, string slot, object prop)
    {
        // A failed load gives null, and that prop is skipped without touching the slot.
        if (prop != null)
        {
            GameObject p = (GameObject)prop;
            // The prop was spawned at world origin, so its local offset, rotation and scale are
            // reset to sit exactly on the parent.
            p.transform.localPosition = Vector3.zero;
            p.transform.localRotation = Quaternion.identity;
            p.transform.localScale = new Vector3(1, 1, 1);
            playerProps.AddProp(slot, (GameObject)prop);
        }
    }

    public static void ClearProps(object obj, string slot)
    {
        var props = ((GameObject)obj).GetComponent<PlayerProps>();
        if (props != null)
        {
            props.ClearProps(slot);
        }
    }

    public static void UnhideSlot(object obj, string slot)
    {
        var props = ((GameObject)obj).GetComponent<PlayerProps>();
        if (props != null)
        {
            props.UnhideSlot(slot);
        }
    }

    public static void HideSubObject(object obj, string slot, object subObject)
    {
        var props = ((GameObject)obj).GetComponent<PlayerProps>();
        if (props != null)
        {
            props.HideSubObject(slot, (GameObject)subObject);
        }
    }

    public static void AddWeapon(object obj, string weapon, bool main, float x, float y, float z, float rx, float ry, float rz,
        float s)
    {
        var spawnOn = (GameObject)obj;
        var props = spawnOn.GetComponent<PlayerProps>();
        if (props != null)
        {
            Vector3 pos = new Vector3(x, y, z);
            Vector3 rot = new Vector3(rx, ry, rz);
            // A null weapon is passed straight to AddWeapon with the given offset, rotation and
            // scale.
            if (weapon == null)
            {
                props.AddWeapon(null, main, ref pos, ref rot, s);
            }
            else
            {
                // The weapon is spawned unparented, and the lambda hands the captured pos and rot
                // by ref. Because the spawn is synchronous, AddWeapon runs before this method
                // returns. A failed load also reaches AddWeapon as null, just like the null weapon
                // case.
                SpawnPrefab(weapon, Vector3.zero, Quaternion.identity, null, (o) =>
                {
                    AttachWeapon(props, o, main, ref pos, ref rot, s);
                });
            }
        }
    }
    
    static void AttachWeapon(PlayerProps playerProps, object weapon, bool main, ref Vector3 pos, ref Vector3 rot, float scale)
    {
        playerProps.AddWeapon((GameObject)weapon, main, ref pos, ref rot, scale);
    }

    public static void SetAnimator(object obj, string animator)
    {
        var props = ((GameObject)obj).GetComponent<PlayerProps>();
        if (props != null)
        {
            props.SetAnimator(animator);
        }
    }

    public static void PushScreen(string screen, object data)
    {
    }

    public static void PopScreen(string screen)
    {
    }

    public static void SetText(object obj, string str)
    {
        // TextMeshProUGUI is tried first, then the legacy Text. With neither component nothing
        // happens; a null obj throws on GetComponent.
        GameObject g = (GameObject)obj;
        TextMeshProUGUI t = g.GetComponent<TextMeshProUGUI>();
        if (t != null)
        {
            t.SetText(str);
        }
        else
        {
            Text s = g.GetComponent<Text>();
            if (s != null)
            {
                s.text = str;
            }
        }
    }

    public static void EnableButton(object obj, bool enabled)
    {
        GameObject g = (GameObject)obj;
        // A null handle or a missing Button is ignored.
        Button button = g != null ? g.GetComponent<Button>() : null;
        if (button != null)
        {
            button.interactable = enabled;
        }
    }
}
