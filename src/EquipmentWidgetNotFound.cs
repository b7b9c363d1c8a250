/*
 * Shows only the icon of an equipment item, looked up by id in the equipment tuning table, with no
 * frame, pip or click handling. A sprite missing from Resources leaves the image blank.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EquipmentWidgetNotFound : MonoBehaviour
{
    public void SetEquipment(string item)
    {
        var icon = UnityInterface.FindChild<Image>(gameObject, "Image");
        var tuning = BoardLogic.EquipmentTuning["Equipment"][item] as JObject;
        var iconImage = Resources.Load<Sprite>((string)tuning["icon"]);
        if (iconImage != null)
        {           
            icon.sprite = iconImage;
        }
        else
        {           
            icon.sprite = null;
        }
    }
}
