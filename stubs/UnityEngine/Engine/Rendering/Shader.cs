// Stand-in for Unity's Shader: property names mapped to ids, and global values held.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly List<string> _names = new List<string>();
        private static readonly Dictionary<int, float> _globalFloats = new Dictionary<int, float>();

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _names.Count;
                _ids[name] = id;
                _names.Add(name);
            }

            return id;
        }

        /// <summary>
        /// Stored only; materials here never read it, unlike Unity's global shader values.
        /// </summary>
        public static void SetGlobalFloat(int nameID, float value) => _globalFloats[nameID] = value;
    }
}
