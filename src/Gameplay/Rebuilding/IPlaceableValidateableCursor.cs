using UnityEngine;

namespace Gameplay.Rebuilding
{
    /// <summary>
    /// An object placed by the placement cursor, which marks it valid or not.
    /// </summary>
    public interface IPlaceableValidateableCursor : IPlaceableCursorUser
    {
        Markable Markable { get; }

        bool IsInValidPosition(params Collider[] exclude);
    }
}
