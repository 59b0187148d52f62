using System;

namespace JutsuGamesConfig.Runtime
{
    /// <summary>
    /// A config asset referred to by its guid.
    /// </summary>
    [Serializable]
    public class ConfigGuid
    {
        public string guid;
    }
}
