using UnityEngine;

namespace JutsuGamesConfig.Runtime
{
    /// <summary>
    /// Base of the game's config assets; Configs finds them by type.
    /// </summary>
    public abstract class Config : ScriptableObject
    {
    }
}
