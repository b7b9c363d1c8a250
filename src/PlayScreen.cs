/*
 * Top-level play menu whose buttons push the campaign screen or the debug mission screen, both
 * with no data; its lifecycle overrides do nothing.
 */
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayScreen : UIScreenTopLevel
{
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
    }

    public void OnCampaignButton()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.CampaignScreen, null);
    }

    public void OnDebugMissionButton()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.DebugMissionScreen, null);
    }
}
