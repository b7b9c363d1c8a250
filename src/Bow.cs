/*
 * Lets a bow's drawstring bone follow another object while attached, then return to its rest pose.
 * Start saves the bone's local pose; LateUpdate, which runs after animation each frame, copies
 * world position, rotation and local scale from the attached object.
 */
using UnityEngine;

public class Bow : MonoBehaviour {
    public Transform DrawstringBone;

    private GameObject _drawstringParent;
    private Vector3 _localPos;
    private Quaternion _localRot;

    void Start() {
        _localPos = DrawstringBone.localPosition;
        _localRot = DrawstringBone.localRotation;
    }

    void LateUpdate() {
        if (_drawstringParent != null) {
            DrawstringBone.position = _drawstringParent.transform.position;
            DrawstringBone.rotation = _drawstringParent.transform.rotation;
            DrawstringBone.localScale = _drawstringParent.transform.localScale;
        }
    }

    public void AttachString(GameObject parent) {
        _drawstringParent = parent;
    }

    /// <summary>
    /// Restores the pose saved in Start; called before Start, it writes default values instead.
    /// </summary>
    public void DetachString() {
        _drawstringParent = null;
        DrawstringBone.localPosition = _localPos;
        DrawstringBone.localRotation = _localRot;
    }
}
