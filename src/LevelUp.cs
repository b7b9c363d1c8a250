/*
 * A level-up banner driven by its Animator. Play resets the spawn flag and starts the "level_up"
 * state, and OnSkillPoint and OnAnimDone are the hooks for its progress. OnAnimDone spawns the
 * skill point if OnSkillPoint has not run since Play, so a play never ends without one. The static
 * SpawnSkillPoint creates a CoinCollect under the header and plays the skill-up sound.
 */
using UnityEngine;

public class LevelUp : MonoBehaviour
{
    public Vector2 SkillPointSourcePos = new Vector2(250.0f, 500.0f);

    public GameObject SkillPointPrefab;

    private bool _skillpointSpawned;

    public void Play()
    {
        gameObject.SetActive(true);
        _skillpointSpawned = false;
        GetComponent<Animator>().Play("level_up");
    }

    public void OnSkillPoint()
    {
        _skillpointSpawned = true;
        SpawnSkillPoint();
    }

    public void OnAnimDone()
    {
        if(!_skillpointSpawned)
        {
            OnSkillPoint();
        }

        gameObject.SetActive(false);
    }

    public void SpawnSkillPoint()
    {
        SpawnSkillPoint(SkillPointSourcePos);
    }

    /// <summary>
    /// The prefab is read from the LevelUp instance held by ScreenManager, so this static method
    /// works from any caller, such as ItemUnlock.
    /// </summary>
    public static void SpawnSkillPoint(Vector3 pos)
    {
        var prefab = ScreenManager.Instance.LevelUp.SkillPointPrefab;
        var parent = ScreenManager.Instance.Header.transform;

        var go = Instantiate(prefab, pos, Quaternion.identity, parent);
        var script = go.GetComponent<CoinCollect>();
        // Passing true makes the flying point refresh the header's skill points when it arrives.
        script.Init(pos, true);

        var presentation = ScreenManager.Audio.presentation;
        presentation.currSkillup.Play();
    }
}
