/*
 * Forwards each pointer click's screen position to the assigned EditorHUD's OnClick.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class EditorHUDClick : MonoBehaviour, IPointerClickHandler {
    public EditorHUD Editor;

    public void OnPointerClick(PointerEventData eventData) {
        Editor.OnClick(eventData.position);
    }
}
