/*
 * Flies a spawned sprite from a jittered start point toward the header's "Regular" widget, then
 * destroys it on arrival. Init must run before the first Update, because Update reads the two
 * eases that Init builds. Both axes use one random duration, and only the X ease carries the
 * arrival callback. On arrival the coin can refresh the header's skill points.
 */
using UnityEngine;

public class CoinCollect : MonoBehaviour
{
    public float spreadX = 50.0f;
    public float spreadY = 50.0f;
    public float minTime = 0.2f;
    public float maxTime = 0.3f;
    public float destOffsetX;
    public float destOffsetY = -40.0f;

    private bool _refreshHeader;
    private Utils.Ease _easeX;
    private Utils.Ease _easeY;


    public void Init(Vector3 pos, bool refreshHeader)
    {
        _refreshHeader = refreshHeader;

        var dest = ((GameObject)UnityInterface.FindChild(ScreenManager.Instance.Header.gameObject, "Regular")).transform.position;
        dest.x += destOffsetX;
        dest.y += destOffsetY;

        // The jitter is uniform within plus or minus the spread, so spreadX 50 puts x anywhere
        // from 50 units left to 50 units right of the given position.
        pos.x += Random.Range(-spreadX, spreadX);
        pos.y += Random.Range(-spreadY, spreadY);

        var seconds = Random.Range(minTime, maxTime);

        _easeX = new Utils.Ease(pos.x, dest.x, seconds, OnArrived);
        _easeY = new Utils.Ease(pos.y, dest.y, seconds, null);
    }

    private void Start()
    {
    }

    private void Update()
    {
        float x = _easeX.EaseIn();
        float y = _easeY.EaseIn();
        transform.position = new Vector3(x, y, 0.0f);
    }

    private void OnArrived()
    {
        if (_refreshHeader)
            ScreenManager.Instance.Header.RefreshSkillpoints();

        Destroy(gameObject);
    }
}
