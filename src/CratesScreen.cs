/*
 * Shows one button per crate listed in CratesTuning["Crates"] and binds each button to OnOpenCrate
 * on refresh. Opening a crate checks the "regular" inventory against its cost, runs the open
 * command, refreshes the header and pushes StoneBreakScreen with the result.
 */
using UnityEngine;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

public class CratesScreen : UIScreenWithBack
{
    /// <summary>
    /// Built lazily on the first refresh and keyed by crate name; it holds only crates that have a
    /// matching child button.
    /// </summary>
    private Dictionary<string, CrateButton> _buttons;

    public override void OnInit()
    {
    }

    public override void OnPush(object data)
    {
    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        CacheButtons();

        var crates = BoardLogic.CratesTuning["Crates"] as JObject;
        foreach (var crateEntry in crates)
        {
            // Every crate key in the tuning needs a matching button, because the Dictionary
            // indexer throws KeyNotFoundException for a missing key.
            _buttons[crateEntry.Key].SetCrate( crateEntry.Key, OnOpenCrate );
        }
    }

    private void OnOpenCrate(string crate)
    {
        var price = Crates.GetCost( crate );

        // The "regular" inventory is the gold currency named in the message; when it is short,
        // nothing is spent and the screen stays.
        if( Inventory.Get( "regular" ) < price )
        {
            ScreenManager.Instance.MsgBoxOk( "GOLD", 
                "You don't have enough <sprite name=\"gold\"> Gold to open this Stone.\n\nGold is earned by completing Campaign Encounters and by Fishing!",
                null );
            return;
        }

        var result = Commands.OpenCrate( crate );
        ScreenManager.Instance.RefreshHeader();
        // The shared data object is filled before the push so StoneBreakScreen receives this crate
        // and its result.
        StoneBreakScreen.sData.Set( crate, result );
        ScreenManager.Instance.Push( ScreenManager.Instance.StoneBreakScreen, StoneBreakScreen.sData );
    }

    private void CacheButtons()
    {
        // Only the first call builds the map, so crates added to the tuning later get no button.
        if (_buttons == null)
        {
            _buttons = new Dictionary<string, CrateButton>();
            var crates = BoardLogic.CratesTuning["Crates"] as JObject;
            foreach (var crateEntry in crates)
            {
                var button = UnityInterface.FindChild<CrateButton>(gameObject, crateEntry.Key);
                if (button != null)
                {
                    _buttons[crateEntry.Key] = button;
                }
            }
        }
    }
}
