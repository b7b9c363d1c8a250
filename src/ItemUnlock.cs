/*
 * A reward dialog announcing gold, talent points or an unlocked equipment item. SetItem shows the
 * dialog, fills the frame, icon, title and amount, and disables the header's player button.
 * CloseDialog hides it and refreshes the crates or passive income screen when that screen is on
 * top. For currency rewards it then launches a flying currency animation from CurrencyPos, and
 * finally calls ScreenManager's header refresh. CloseDialog reads the item saved by SetItem, so
 * the two come in pairs.
 */
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ItemUnlock : MonoBehaviour
{
    public Sprite CommonSlot;
    public Sprite RareSlot;
    public Sprite CurrencySlot;

    /// <summary>
    /// The screen position the coin or skill-point animation starts from when the dialog closes.
    /// </summary>
    public Vector2 CurrencyPos = new Vector2(200.0f, 200.0f);

    private string _item;

    public void SetItem(string item, int amount)
    {
        _item = item;

        gameObject.SetActive(true);

        var bg = UnityInterface.FindChild<Image>(gameObject, "Image");
        var icon = UnityInterface.FindChild<Image>(gameObject, "Image/icon");
        var title = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "BannerBig/title");
        var amountTxt = UnityInterface.FindChild<TextMeshProUGUI>(gameObject, "Image/Amount");


        // "regular" (gold) and "skillpoint" are currency ids. Any other id must be an equipment
        // entry in the tuning table.
        if (item == "regular" || item == "skillpoint")
        {
            amountTxt.gameObject.SetActive(true);
            amountTxt.SetText(amount.ToString());
            bg.sprite = CurrencySlot;
            // Currency icons are Resources sprites named after the id itself.
            icon.sprite = Resources.Load<Sprite>(item);

            if (item == "regular")
            {
                title.SetText("GOLD EARNED");
            }
            else
            {
                title.SetText("TALENT POINTS EARNED");
            }
        }
        else
        {
            // Equipment rewards hide the amount text.
            amountTxt.gameObject.SetActive(false);
            var itemData = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;

            if ((string)itemData["rarity"] == "rare")
            {
                bg.sprite = RareSlot;
            }
            else
            {
                bg.sprite = CommonSlot;
            }

            var icon_path = (string)itemData["icon"];
            icon.sprite = Resources.Load<Sprite>(icon_path);

            // The title is the item's tuning name in upper case, so a name of "Sword" gives "SWORD
            // UNLOCKED".
            var itemName = ((string)itemData["name"]).ToUpper();
            title.SetText(itemName + " UNLOCKED");
        }

        ScreenManager.Instance.Header.DisablePlayerButton();
    }

    public bool IsVisible()
    {
        return gameObject.activeSelf;
    }

    public void CloseDialog()
    {
        gameObject.SetActive(false);

        // The two checks run one after the other, refreshing whichever of these screens is on top.
        if(ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.CratesScreen)
        {
            ScreenManager.Instance.CratesScreen.OnRefresh();
        } 
        if(ScreenManager.Instance.GetTopScreen() == ScreenManager.Instance.PassiveIncomeScreen)
        {
            ScreenManager.Instance.PassiveIncomeScreen.OnRefresh();
        }

        // Gold spawns 10 coins and talent points spawn one skill point. Equipment rewards spawn
        // nothing.
        if(_item == "regular")
        {
            MissionVictoryScreen.SpawnCoins(10, CurrencyPos);
        }
        else if(_item == "skillpoint")
        {
            LevelUp.SpawnSkillPoint(CurrencyPos);
        }

        ScreenManager.Instance.RefreshHeader();
    }
}
