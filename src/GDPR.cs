/*
 * Shows a consent panel unless team.json already exists. Otherwise, or once the button is pressed,
 * it hides the panel, starts the loading animation and loads the Frontend scene.
 */
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class GDPR : MonoBehaviour {
    public LoadingAnimation Loading;
    public GameObject Panel;

    void Start() {
        if (File.Exists(Utils.GetJSONDocFullPath("team.json"))) {
            Load();
        }
    }

    private void Load() {
        Panel.SetActive(false);
        Loading.enabled = true;
        StartCoroutine(LoadScene());
    }

    private IEnumerator LoadScene() {
        // One frame passes so the hidden panel and the animation render before the blocking load.
        yield return null;
        SceneManager.LoadScene("Frontend");
    }

    public void OnButtonSoundsGood()
    {
        Load();
    }
}
