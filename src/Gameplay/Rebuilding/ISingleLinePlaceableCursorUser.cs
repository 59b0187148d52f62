using UnityEngine;

namespace Gameplay.Rebuilding
{
    /// <summary>
    /// An object placed in a row by the single-line placement cursor, which marks it valid or not.
    /// </summary>
    public interface ISingleLinePlaceableCursorUser : IPlaceableCursorUser
    {
        Markable Markable { get; }

        bool IsInValidPosition(params Collider[] exclude);
    }
}
