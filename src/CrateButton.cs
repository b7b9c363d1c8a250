/*
 * Binds one marketplace crate to a buy button and shows its cost. When the crate is empty, the
 * button is hidden and an "own everything" label is shown instead. Clicks go back through the
 * caller's callback with the crate name.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CrateButton : MonoBehaviour
{
    public delegate void Callback(string crae);

    private string _crate;
    private GameObject _pip;
    private TextMeshProUGUI _costText;
    private Image _stone;
    private Button _button;
    private TextMeshProUGUI _ownEverything;


    public void SetCrate(string crate, Callback callback)
    {
        _crate = crate;
        var crateData = BoardLogic.CratesTuning["Crates"][crate];

        // The pip reference doubles as the "already looked up" flag. All five child references are
        // filled together on the first SetCrate call.
        if (_pip == null)
        {
            _stone = UnityInterface.FindChild<Image>(gameObject, "Stone");
            _costText = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "BuyButton/Cost");
            _button = UnityInterface.FindChild<Button>(gameObject, "BuyButton");
            _ownEverything = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "OwnEverything");
            _pip = (GameObject)UnityInterface.FindChild(gameObject, "BuyButton/pip");
        }
        
        var cost = Crates.GetCost(crate);
        _costText.SetText(cost.ToString());

        if (Crates.IsEmpty(crate))
        {
            _button.gameObject.SetActive(false);
            _ownEverything.gameObject.SetActive(true);
        }
        else
        {
            _button.gameObject.SetActive(true);
            _ownEverything.gameObject.SetActive(false);
            // Clearing listeners first stops a reused button from also firing callbacks bound by
            // earlier SetCrate calls.
            _button.onClick.RemoveAllListeners();
            _button.onClick.AddListener(delegate () { callback.Invoke(_crate); });
        }

        // The pip shows only when the marketplace is flagged and no tutorial is running.
        _pip.SetActive(Pips.IsMarketplacePipped() && !Pips.InTutorial());
    }
}
