/*
 * Serves as the base for expedition markers. Each marker's Data holds the Target transform that
 * the manager uses to find it, and subclasses supply Init.
 */
using UnityEngine;

namespace Expedition.Markers
{
    public abstract class Marker : MonoBehaviour
    {
        public DefaultMarkerData Data;

        public abstract void Init();
    }

    public class DefaultMarkerData
    {
        public readonly Transform Target;

        public DefaultMarkerData(Transform target)
        {
            Target = target;
        }
    }
}
