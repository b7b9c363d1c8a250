/*
 * Displays one integer currency with comma formatting, and redraws the label only when the amount
 * changes.
 */
using TMPro;
using UnityEngine;

public class CurrencyEntry : MonoBehaviour
{
    private TextMeshProUGUI _label;
    /// <summary>
    /// Starting at -1 makes the first SetCurrency with any other value draw the label.
    /// </summary>
    private int _amount = -1;

    public void SetCurrency(int amount)
    {
        if (amount != _amount)
        {
            _amount = amount;

            if (_label == null)
            {
                _label = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Text");
            }

            _label.SetText(Utils.FormatWithCommas(amount));
        }
    }
}
