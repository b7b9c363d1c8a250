/*
 * Animates a loading screen: a text label cycles through zero to three trailing dots, and a tiled
 * background image scrolls diagonally. Both are driven by the time elapsed since the object was
 * last enabled.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using FMOD.Studio;

public class LoadingAnimation : MonoBehaviour {
    public float TimeForDot = .2f;
    public float ScrollSpeed = 1f;

    private TextMeshProUGUI _loading;
    private Image _bg;
    private Material _mat;
    private float _t;

    void Start() {
        _loading = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Loading");
        _bg = UnityInterface.FindChild<Image>(gameObject, "Tile");
        // Copying the material lets SetTextureOffset move only this instance's texture, not the
        // material shared with other images.
        _mat = new Material(_bg.material);
        _bg.material = _mat;
    }

    void OnEnable() {
        // Resetting the start time on each enable restarts the dots from "LOADING".
        _t = Time.time;
    }
	
    // Update is called once per frame
    void Update() {
        float delta = Time.time - _t;

        // With TimeForDot 0.2 and delta 0.7, 3 steps have passed, so cycle is 3 and the label
        // reads "LOADING...".
        int cycle = (int)(delta / TimeForDot) % 4;
        switch(cycle) {
            case 0: _loading.SetText("LOADING"); break;
            case 1: _loading.SetText("LOADING."); break;
            case 2: _loading.SetText("LOADING.."); break;
            case 3: default: _loading.SetText("LOADING..."); break;
        }
		
        float offset = delta * ScrollSpeed % 1f;
        _mat.SetTextureOffset("_MainTex", new Vector2(offset, offset));
    }
}
