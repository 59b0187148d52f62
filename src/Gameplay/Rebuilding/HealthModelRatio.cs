/*
 * Serializable inspector entry that links a health ratio to an array of mesh swaps, exposed
 * read-only through properties.
 */
using System;

namespace Gameplay.Rebuilding
{
    using JetBrains.Annotations;
    using UnityEngine;

    [Serializable]
    public class HealthModelRatio
    {
        [SerializeField] 
        private float ratio;
        [SerializeField]
        private MeshRendererPair[] meshRendererPairs;
        public float Ratio => ratio;
        public MeshRendererPair[] MeshRendererPairs => meshRendererPairs;
    }
}
