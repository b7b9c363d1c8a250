/*
 * Pops a marker at a screen point or a board tile that floats upward and fades, then deactivates
 * itself once the fade's callback runs.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class TutorialLocked : MonoBehaviour
{
    private Utils.Ease _opacity;
    private Utils.Ease _floatUp;
    private float _x;

    public void Show(Vector2 pos)
    {
        ScreenManager.Instance.TutorialOverlays.gameObject.SetActive(true);
        transform.position = pos;
        _x = pos.x;
        _floatUp = new Utils.Ease(pos.y, pos.y + 100f, 0.5f, null);
        // The opacity ease starts at 2, and Update clamps it to 1, so the image stays fully opaque
        // until the eased value drops below 1.
        _opacity = new Utils.Ease(2f, 0f, 1f, FadeDone);
        gameObject.SetActive(true);
    }

    public void Show(int x, int y)
    {
        Vector3 worldPos = GameBoard.Instance.Tile2World(x, y);
        Vector3 screenPos = GameBoard.Instance.Camera.WorldToScreenPoint(worldPos);
        // Tile to world to screen, so the marker lines up with the tile as this camera sees it.
        Show((Vector2)screenPos);
    }

    private void Update()
    {
        float y = _floatUp.EaseIn();
        transform.position = new Vector2(_x, y);
        UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
        float alpha = _opacity.EaseIn();
        if (alpha > 1f)
        {
            alpha = 1f;
        }
        image.color = new Color(1f, 1f, 1f, alpha);
    }

    private void FadeDone()
    {
        // Deactivating stops Update, which ends the animation.
        gameObject.SetActive(false);
    }
}
