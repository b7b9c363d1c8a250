/*
 * A home navigation button whose pip shows when home is flagged and no tutorial is running. The
 * pip is rechecked each time the button is enabled, and whenever RefreshPip is called.
 */
using TMPro;
using UnityEngine;

public class HomeButton : MonoBehaviour
{
    private GameObject _pip;

    private void OnEnable()
    {
        RefreshPip();
    }

    public void RefreshPip()
    {
        if (_pip == null)
        {
            _pip = (GameObject)UnityInterface.FindChild(gameObject, "pip");
        }

        _pip.SetActive(Pips.IsHomePipped() && !Pips.InTutorial());
    }
}
