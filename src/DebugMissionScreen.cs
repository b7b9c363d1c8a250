/*
 * Lists every mission key in MissionsTuning["Missions"] as a node taken from a pool. Each refresh
 * returns all current nodes to the pool and borrows one per mission, so nodes are reused rather
 * than created again.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json.Linq;

public class DebugMissionScreen : UIScreenWithBack
{
    public GameObject MissionSelectionNodePrefab;
    private GameObject _missionList;        // A list of missions in the tree
    private ScrollRect _scroller;
    private UIWidgetPool _pool;

    public override void OnInit()
    {
        // The pool is built from the node prefab before anything is borrowed.
        _pool = new UIWidgetPool(MissionSelectionNodePrefab, 32);
        _scroller = UnityInterface.FindChild<ScrollRect>(gameObject, "MissionList");
        _missionList = (GameObject)UnityInterface.FindChild(gameObject, "MissionList/Viewport/Content");
    }

    public override void OnPush(object data)
    {

    }

    public override void OnPop()
    {
    }

    public override void OnRefresh()
    {
        // The loop ends only once Return takes the child out of the content list; otherwise
        // childCount would never drop.
        while(_missionList.transform.childCount > 0)
        {
            var child = _missionList.transform.GetChild(0);
            _pool.Return(child.gameObject);
        }

        var debugMissions = (JObject)BoardLogic.MissionsTuning["Missions"];
        foreach (var missionEntry in debugMissions)
        {
            // Borrowing with the content object as the argument is how each node ends up in the
            // list; a node lacking the component is skipped by the null check.
            var missionNode = _pool.Borrow(_missionList).GetComponent<DebugMissionSelectionNode>();
            missionNode?.SetMissionInfo(missionEntry.Key);
        }
    }

    private void Start()
    {

    }

    void OnEnable()
    {
    }
}
