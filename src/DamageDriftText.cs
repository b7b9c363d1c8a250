/*
 * Floats a text element upward at a constant rate for one second, then destroys it. The HUD screen
 * is told when it is done. SetValues sets the string it shows.
 */
using TMPro;
using UnityEngine;

public class DamageDriftText : MonoBehaviour
{
    private float _seconds = 1.0f;
    private float _maxY = 200.0f;
    private float _elapsed;
    private float _startY;

    private RectTransform _transform;

    private void Start()
    {
        _transform = GetComponent<RectTransform>();
        _elapsed = 0.0f;
        _startY = _transform.anchoredPosition.y;
    }

    private void Update()
    {
        _elapsed += Time.deltaTime;
        if(_elapsed > _seconds)
        {
            Destroy(gameObject);
            return;
        }

        // The rise is linear in elapsed time, so at 0.5 seconds the text sits 100 units above its
        // start.
        _transform.anchoredPosition = new Vector2(_transform.anchoredPosition.x, _startY + _elapsed / _seconds * _maxY);
    }

    private void OnDestroy()
    {
        // This runs on any destruction, including the timed one in Update, so the HUD hears about
        // every drift text that goes away.
        ScreenManager.Instance.HUDScreen.DriftTextDone(gameObject);
    }

    public void SetValues(string value)
    {
        var valueText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Text");

        valueText.SetText(value);
    }
}
