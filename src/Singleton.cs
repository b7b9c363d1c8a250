using UnityEngine;

/// <summary>
/// Base for a component with one instance. Instance is set in the constructor, as in DebugMenu,
/// because the engine calls only the derived class's own Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : Singleton<T>
{
    public static T Instance;

    protected Singleton()
    {
        Instance = (T)this;
    }
}
