/*
 * Immutable message naming a building for squad creation, plus a Select flag; the struct only
 * carries both values and holds no logic.
 */
using Gameplay.Buildings;
using Gameplay.Units;
using UnityEngine;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable UnusedMember.Global
namespace Gameplay.Signals
{
    public readonly struct CreateSquadSignal
    {
        public readonly Building Building;
        public readonly bool Select;

        public CreateSquadSignal(Building building, bool select)
        {
            Building = building;
            Select = select;
        }
    }
}
