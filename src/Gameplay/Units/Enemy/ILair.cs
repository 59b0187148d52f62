/*
 * Enterable lair with a settable count of times it has been marked as a lair.
 */
using Gameplay.Core.EnterableSystem;

namespace Gameplay.Units.Enemy
{
    public interface ILair : IEnterable
    {
        public int MarkedAsLairCount { get; set; }
    }
}
