using UnityEngine;

#if UNITY_EDITOR
using UnityEditor.SceneManagement;
#endif

public static class EditorUtils
{
    public static void SetSceneDirty()
    {
#if UNITY_EDITOR
        EditorSceneManager.MarkSceneDirty(EditorSceneManager.GetActiveScene());
#endif
    }
}
