// Stand-in for Unity's LayerMask: a 32-bit layer mask with the project's layer names.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private static readonly string[] _names = new string[32];

        private int _mask;

        static LayerMask()
        {
            string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
            Array.Copy(builtIn, _names, builtIn.Length);
            // Layer names come from this fixed table in this stub, while Unity reads them from the
            // project's Tags and Layers settings.
            string[] project = { "Building", "Obstacle", "Tower", "Farmland", "Wall", "Gate", "Vehicles", "Character", "Enemy", "Player", "Tile" };
            Array.Copy(project, 0, _names, 8, project.Length);
        }

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask._mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask m;
            m._mask = intVal;
            return m;
        }

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
            {
                if (_names[i] != null && _names[i] == layerName)
                {
                    return i;
                }
            }
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1)
                {
                    mask |= 1 << layer;
                }
            }
            return mask;
        }
    }
}
