/*
 * A bottom navigation bar whose skill-tree button pushes the skill tree screen with no push data.
 */
using UnityEngine;

public class Footer : MonoBehaviour
{

    public void Refresh()
    {
    }

    public void OnButtonSkillTree()
    {
        ScreenManager.Instance.Push(ScreenManager.Instance.SkillTreeScreen, null);
    }

    public void OnButtonPlay()
    {
    }

    public void OnButtonUnits()
    {
    }

    public void OnButtonPlayer()
    {
    }
}
