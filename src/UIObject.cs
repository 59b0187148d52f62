/*
 * Base class for UI components. Awake either destroys the object in play mode or calls the
 * overridable Init.
 */
using UnityEngine;

[ExecuteAlways]
public abstract class UIObject : MonoBehaviour
{
    [HideInInspector]
    [SerializeField]
    private bool destroyInPlayMode;
    protected virtual void Awake()
    {
        // ExecuteAlways also runs Awake in edit mode, so the object is destroyed only while
        // playing; a destroyed object never reaches Init.
        if (destroyInPlayMode && Application.isPlaying)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Init();
    }

    protected virtual void Init()
    {
        
    }

    public virtual void SetToBeDeletedInPlayMode()
    {
        destroyInPlayMode = true;
    }
}
