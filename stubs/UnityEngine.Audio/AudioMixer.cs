// Stand-in for Unity's AudioMixer: holds its exposed parameters.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> _parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            _parameters[name] = value;
            return true;
        }

        /// <summary>Unset parameters read as 0 dB, as a fresh mixer's volume parameters do.</summary>
        public bool GetFloat(string name, out float value)
        {
            if (!_parameters.TryGetValue(name, out value))
            {
                value = 0f;
            }

            return true;
        }
    }
}
