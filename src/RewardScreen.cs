/*
 * Lists the rewards in a JObject as pooled widgets in a grid. OnPush stores the object. Each
 * OnRefresh first returns every RewardWidget child of the grid to the pool. It then borrows one
 * widget for each entry of a "units" or "items" array and one for each other key whose integer
 * value is positive. The button pops the screen.
 */
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class RewardScreen : UIScreenWithBack
{
    public RewardWidget WidgetPrefab;

    GameObject _grid;
    UIWidgetPool _pool;
    JObject _rewards;
    TMPro.TextMeshProUGUI _text;

    Button _button;

    public override void OnInit()
    {
        _button = UnityInterface.FindChild<Button>(gameObject, "Button");
        // The listener is added once in OnInit, so repeated pushes do not stack handlers.
        _button.onClick.AddListener(OnCloseDialog);

        _pool = new UIWidgetPool(WidgetPrefab.gameObject, 32);
        _grid = (GameObject)UnityInterface.FindChild(gameObject, "Grid");
    }

    public override void OnPush(object data)
    {
        // Data that is not a JObject becomes null, and OnRefresh then shows an empty grid.
        _rewards = data as JObject;
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        Clear();

        if (_rewards != null)
        {
            foreach (KeyValuePair<string, JToken> kv in _rewards)
            {
                if (kv.Key == "units" || kv.Key == "items")
                {
                    JArray units = (JArray)kv.Value;
                    for (int i = 0; i < units.Count; ++i)
                    {
                        GameObject go = _pool.Borrow(_grid);
                        RewardWidget rw = go.GetComponent<RewardWidget>();
                        if (kv.Key == "units")
                        {
                            rw.SetUnit((string)units[i]);
                        }
                        else
                        {
                            rw.SetItem((string)units[i]);
                        }
                    }
                }
                else
                {
                    // Every key other than "units" and "items" is read as an integer currency
                    // amount; for example, {"regular":0} adds no widget.
                    if ((int)kv.Value > 0)
                    {
                        GameObject go = _pool.Borrow(_grid);
                        go.GetComponent<RewardWidget>().SetCurrency(kv.Key, (int)kv.Value);
                    }
                }
            }
        }
    }

    void Clear()
    {
        // Children without a RewardWidget are left in place and skipped.
        for (int i = 0; i < _grid.transform.childCount;)
        {
            Transform child = _grid.transform.GetChild(i);
            if (child.GetComponent<RewardWidget>() != null)
            {
                _pool.Return(child.gameObject);
                // don't increment, children will shift by one and next child is at same index
            }
            else
            {
                ++i;
            }
        }
    }

    void OnCloseDialog()
    {
        ScreenManager.Instance.Pop(this);
    }
}
