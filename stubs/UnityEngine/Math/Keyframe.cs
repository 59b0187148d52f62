// Stand-in for Unity's Keyframe: a key of an AnimationCurve (time, value and tangents).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }
}
