using UnityEngine;

namespace MapOperator.Runtime.Providers
{
    /// <summary>
    /// The world position the map is looked at from, used to load and show nearby tiles.
    /// </summary>
    public interface IPositionProvider
    {
        Vector3 GetPosition();
    }
}
