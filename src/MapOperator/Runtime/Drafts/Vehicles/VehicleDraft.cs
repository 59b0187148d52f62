using UnityEngine;

namespace MapOperator.Runtime.Drafts.Vehicles
{
    /// <summary>
    /// A vehicle the map generator can place: its prefab and the space it takes.
    /// </summary>
    public class VehicleDraft : ScriptableObject
    {
        [SerializeField] private GameObject prefab;
        [SerializeField] private Vector3 size = new Vector3(2f, 1.5f, 4.5f);

        public GameObject Prefab => prefab;
        public Vector3 Size => size;
    }
}
