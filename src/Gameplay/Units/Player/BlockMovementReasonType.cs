/*
 * Flags, backed by short, for why movement is blocked; several reasons can be set at once.
 */
using System;

namespace Gameplay.Units.Player
{
    [Flags]
    public enum BlockMovementReasonType : short
    {
        None = 0,
        NoFuel = 1 << 0,
        InsideEnterable = 1 << 1,
        InsideVehicle = 1 << 2,
        DefensiveStrategy = 1 << 3
    }
}
