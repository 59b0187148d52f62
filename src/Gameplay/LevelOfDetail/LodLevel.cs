/*
 * Serializable pair of a detail level and the float threshold that activates it.
 */
using System;

namespace Gameplay.LevelOfDetail
{
    [Serializable]
    public struct LodLevel
    {
        public int level;
        public float activationThreshold;
    }
}
