/*
 * The minimal target: anything that reports a world position.
 */
using UnityEngine;

namespace Gameplay.Units.Enemy.TargetAppetite
{
    public interface ITarget
    {
        Vector3 Position { get; }
    }
}
