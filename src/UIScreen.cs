/*
 * The base class for screens driven by ScreenManager. Subclasses implement the lifecycle hooks for
 * init, push, pop, refresh and back handling. By default a screen wants the shared header, which
 * AttachHeader reparents under it. Init runs OnInit at most once per instance, however often it is
 * called.
 */
using UnityEngine;

public abstract class UIScreen : MonoBehaviour
{
    public bool InitialScreen;

    private bool _initialized;

    public abstract void OnInit();
    public abstract void OnPush(object data);
    public abstract void OnPop();
    public abstract void OnRefresh();
    public abstract bool CanGoBack();
    public abstract void OnBack();
    public virtual bool WantHeader()
    {
        return true;
    }
    public virtual void AttachHeader(Transform header)
    {
        // Passing false keeps the header's local position, rotation and scale instead of its world
        // placement.
        header.transform.SetParent(transform, false);
    }

    public void Init()
    {
        if (!_initialized)
        {
            _initialized = true;
            OnInit();
        }
    }

    public void PopScreen()
    {
        ScreenManager.Instance.Pop(this);
    }

    public void PopToHome()
    {
        ScreenManager.Instance.PopUntil(ScreenManager.Instance.HomeScreen);
    }

    public GameObject GetButton(string path)
    {
        return (GameObject)UnityInterface.FindChild(gameObject, path);
    }
}
