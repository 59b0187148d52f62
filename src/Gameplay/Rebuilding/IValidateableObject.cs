/*
 * Markable object that checks its position while ignoring any colliders passed in.
 */
using UnityEngine;

namespace Gameplay.Rebuilding
{
    public interface IValidateableObject : IMarkableObject
    {
        bool IsInValidPosition(params Collider[] exclude);
    }
}
