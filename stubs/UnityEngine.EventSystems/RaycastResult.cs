// Stand-in for Unity's RaycastResult: an object hit by a UI raycast.
namespace UnityEngine.EventSystems
{
    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
        public Vector3 worldPosition { get; set; }
    }
}
