using UnityEngine;

/// <summary>
/// A component of which one instance is reached through Instance: the first one awake, or, before
/// any woke, the one found in the loaded objects. A later copy keeps working but is not the
/// instance.
/// </summary>
public abstract class MonoBehaviourSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T s_instance;

    public static T Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<T>();
            }

            return s_instance;
        }
    }

    public static bool HasInstance => s_instance != null;

    protected virtual void Awake()
    {
        if (s_instance == null)
        {
            s_instance = this as T;
        }
    }

    protected virtual void OnDestroy()
    {
        if (s_instance == this)
        {
            s_instance = null;
        }
    }
}
