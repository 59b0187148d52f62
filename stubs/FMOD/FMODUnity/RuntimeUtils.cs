// Stand-in for FMOD for Unity's RuntimeUtils: converts Unity positions to FMOD's.
using FMOD;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeUtils
    {
        public static ATTRIBUTES_3D To3DAttributes(this Vector3 pos)
        {
            return new ATTRIBUTES_3D
            {
                position = new VECTOR { x = pos.x, y = pos.y, z = pos.z },
                forward = new VECTOR { z = 1f },
                up = new VECTOR { y = 1f }
            };
        }
    }
}
