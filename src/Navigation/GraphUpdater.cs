/*
 * Wraps a GraphUpdateScene so that a public Invoke call applies its graph update, and fills the
 * reference from the same GameObject when it is left empty in the editor.
 */
using Pathfinding;
using UnityEngine;

namespace Navigation
{
    public class GraphUpdater : MonoBehaviour
    {
        public GraphUpdateScene Gus;

        public void Invoke()
        {
            Gus.Apply();
        }

        private void OnValidate()
        {
            if (Gus == null)
                Gus = GetComponent<GraphUpdateScene>();
        }
    }
}
