/*
 * Serializable search setting: a search specification, how distances are compared, and the
 * specifications to measure distance against.
 */
using System;
using UnityEngine.Serialization;

namespace Gameplay.ObjectsSearching
{
    [Serializable]
    public class ObjectsSearchSpecification
    {
        public BaseObjectSearchSpecification SearchSpecification;
        public DistanceCompereOption DistanceCompereOption;
        /// <summary>
        /// Lets Unity load data serialized under the name ClosestToObjects.
        /// </summary>
        [FormerlySerializedAs("ClosestToObjects")]
        public BaseObjectSearchSpecification[] ObjectsToCompereDistance;
    }
}
