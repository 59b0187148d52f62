/*
 * Object with a Markable whose visual valid state can be switched on or off.
 */
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public interface IMarkableObject
    {
        Markable Markable { get; }
        void SetVisuallyValidState(bool state);
    }
}
