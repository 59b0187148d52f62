/*
 * Positioned object that groups can target, with its opponents container, an opponent count and a
 * target type; CanBeTargeted decides for each group.
 */
using Gameplay.Core;
using Gameplay.Units.Enemy;
using UnityEngine;

namespace Gameplay.Units.Interfaces
{
    public interface ITargetable : IPositionUser
    {
        TargetableComponent OpponentsContainer { get; }

        int OpponentNumber { get; }

        TargetType TargetType { get; }

        bool CanBeTargeted( IGroup group );
    }
}
