/*
 * A NavmeshCut that also applies its GraphUpdateScene each time the cut is used.
 */
using Pathfinding;
using UnityEngine;
using UnityEngine.Serialization;

namespace Navigation
{
    public class NavMeshUpdater : NavmeshCut
    {
        /// <summary>
        /// Data serialized under the name _graphUpdateScene still loads into this field.
        /// </summary>
        [FormerlySerializedAs("_graphUpdateScene")] 
        public GraphUpdateScene GraphUpdateScene;

        public override void UsedForCut()
        {
            GraphUpdateScene.Apply();
        }

        private void OnValidate()
        {
        }
    }
}
