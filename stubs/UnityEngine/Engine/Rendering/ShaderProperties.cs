// Helper of the Material and MaterialPropertyBlock stand-ins (no Unity counterpart): shader property values by id.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds values by id; Get gives the type's default when absent or of another type.
    /// </summary>
    internal sealed class ShaderProperties
    {
        private readonly Dictionary<int, object> _values = new Dictionary<int, object>();

        public ShaderProperties Copy()
        {
            ShaderProperties copy = new ShaderProperties();
            foreach (KeyValuePair<int, object> pair in _values)
            {
                copy._values[pair.Key] = pair.Value;
            }

            return copy;
        }

        public void Set(int id, object value) => _values[id] = value;

        public T Get<T>(int id) => _values.TryGetValue(id, out object v) && v is T t ? t : default;

        public bool Has(int id) => _values.ContainsKey(id);
    }
}
