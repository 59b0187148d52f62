using Gameplay.Buildings;
using Gameplay.Units;
using UnityEngine;
// ReSharper disable MemberCanBePrivate.Global
// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable UnusedMember.Global
namespace Gameplay.Signals
{
    /// <summary>
    /// Raised with the first HQ building that gets adapted.
    /// </summary>
    public struct FirstHqAdaptedSignal
    {
        public readonly Building Hq;

        public FirstHqAdaptedSignal(Building hq)
        {
            Hq = hq;
        }
    }
}
