/*
 * Renders the assigned camera once into a 256×256 temporary render texture with a 16-bit depth
 * buffer, copies the pixels into a Texture2D and shows it on the RawImage. The copy is made on the
 * first Update and kept afterwards; OnDestroy frees it.
 */
using UnityEngine;
using UnityEngine.UI;

public class RTT : MonoBehaviour
{
    public Camera _camera;
    public RawImage _image;
    Texture2D _tex;

    void Start()
    {
    }

    void Update()
    {
        if (_tex == null) {
            var targetTexture = UnityEngine.RenderTexture.GetTemporary(256, 256, 16);
            _camera.targetTexture = targetTexture;
            _camera.Render();
            _camera.targetTexture = null;
            // ReadPixels reads from the active render texture, so the temporary one is made active
            // just for the copy and the previous one is restored after release.
            var oldRT = UnityEngine.RenderTexture.active;
            UnityEngine.RenderTexture.active = targetTexture;
            _tex = new Texture2D(256, 256);
            _tex.ReadPixels(new Rect(0, 0, 256, 256), 0, 0);
            _tex.Apply();
            UnityEngine.RenderTexture.ReleaseTemporary(targetTexture);
            UnityEngine.RenderTexture.active = oldRT;
            _image.texture = _tex;
        }
    }

    void OnDestroy()
    {
        if (_tex != null) {
            Destroy(_tex);
        }
    }

}
