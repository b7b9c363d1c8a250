using System.Collections.Generic;
using TMPro;

/// <summary>
/// Dropdown that lets several options be selected; values holds the selected option indices.
/// </summary>
public class TMP_MultiDropdown : TMP_Dropdown
{
    public List<int> values = new List<int>();

    public void AddOption(string text)
    {
        options.Add(new OptionData(text));
    }
}
