/*
 * Serializable holder for a bird prefab reference, editable in the Unity inspector.
 */
using UnityEngine;

namespace Controllers.Birds
{
    [System.Serializable]
    internal class GroupBirds
    {
        [SerializeField] public GameObject prefabBirds;
    }
}
