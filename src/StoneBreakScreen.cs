/*
 * Shows a loot stone being opened and then hands its reward to an unlock screen. OnPush picks the
 * unit or item stone sprite from the pushed Data and keeps its rewards. Animation events call the
 * two audio methods and then OnAnimDone, which pops the screen. OnPop then passes the first reward
 * entry to the unit or item unlock screen.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

// StoneBreakScreen — displayed when opening a loot stone.
// Plays an open animation, shows the reward sprite, then unlocks the reward.

public class StoneBreakScreen : UIScreen
{
    public Sprite unitStone;
    public Sprite itemStone;

    private Image _stone;
    private JObject _rewards;

    /// <summary>
    /// Shared instance that callers can fill with Set before pushing; OnPush reads whichever Data
    /// object it is given.
    /// </summary>
    public static Data sData = new Data();

    public class Data
    {
        public string stone;
        public JObject rewards;
        public void Set(string s, JObject r) { stone = s; rewards = r; }
    }

    public override void OnInit()
    {
        _stone = UnityInterface.FindChild<Image>(this.gameObject, "stone");
    }

    public override void OnPush(object data)
    {
        Data d = (Data)data;
        this._rewards = d.rewards;
        // Any stone value other than "units", including null, falls back to the item sprite.
        if (d.stone == "units")
            this._stone.sprite = this.unitStone;
        else
            this._stone.sprite = this.itemStone;
    }

    public override void OnPop()
    {
        if (this._rewards != null)
        {
            // Only the first entry of the units array is used, and items are checked only when
            // there is no units key, so units win when both are present.
            if (this._rewards["units"] != null)
            {
                string unit = (string)this._rewards["units"][0];
                ScreenManager.Instance.UnitUnlock.SetUnit(unit);
            }
            else if (this._rewards["items"] != null)
            {
                string item = (string)this._rewards["items"][0];
                ScreenManager.Instance.ItemUnlock.SetItem(item, 1);
            }
        }
    }

    public override void OnRefresh() { }

    public override bool CanGoBack() { return true; }

    public override void OnBack()
    {
        ScreenManager.Instance.PromptToQuit();
    }

    public void OnAnimDone()
    {
        this.PopScreen();
    }

    public void PlayAudio1()
    {
        ScreenManager.Audio.gameplaySFX.FindAnimationEvent("fmodStoneOpenBuild")?.Play();
    }

    public void PlayAudio2()
    {
        ScreenManager.Audio.gameplaySFX.FindAnimationEvent("fmodStoneOpenBurst")?.Play();
    }
}
