/*
 * Exposes a read-only world position for an object in the scene.
 */
using UnityEngine;

namespace Gameplay.Core
{
    public interface IPositionUser
    {
        public Vector3 Position { get; }
    }
    
}
