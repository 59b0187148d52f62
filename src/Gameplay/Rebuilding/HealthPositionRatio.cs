/*
 * Serializable inspector entry that links a health ratio to an array of transform and
 * local-position pairs, exposed read-only.
 */
using System;

namespace Gameplay.Rebuilding
{
    using JetBrains.Annotations;
    using UnityEngine;

    [Serializable]
    public class HealthPositionRatio
    {
        [SerializeField] 
        private float ratio;
        [SerializeField]
        private ModelPositionPair[] modelPositionPair;
        public float Ratio => ratio;
        public ModelPositionPair[] ModelPositionPair => modelPositionPair;
    }
}
