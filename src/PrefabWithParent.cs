/*
 * A serializable prefab and parent pair that instantiates the prefab under that parent. It can
 * also stretch the new RectTransform to its anchors.
 */
using UnityEngine;

[System.Serializable]
public class PrefabWithParent
{
    [SerializeField]
    private GameObject prefab;
    [SerializeField]
    private Transform parent;

    public Transform Parent => parent;
    public GameObject Prefab => prefab;

    public GameObject Spawn(bool activeOnSpawn = true, bool usesFullScreen = false)
    {
        var gObject = Object.Instantiate(prefab).transform;
        // The scale is read before reparenting and restored after it, because SetParent keeps
        // world scale and would change localScale under a scaled parent.
        var scale = gObject.localScale;
        gObject.SetParent(parent);
        gObject.localPosition = Vector3.zero;
        gObject.localScale = scale;

        // Zero offsets make the rect fill its anchor rectangle exactly; objects without a
        // RectTransform are left unchanged.
        if (usesFullScreen)
        {
            RectTransform rectTransform = gObject.GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.offsetMax = Vector2.zero;
                rectTransform.offsetMin = Vector2.zero;
            }
        }

        var go = gObject.gameObject;
        go.SetActive(activeOnSpawn);
        return go;
    }
}
