/*
 * Target with health, hit point loss and a position, plus a name and the experience granted for
 * killing it.
 */
using Gameplay.Core;
using UnityEngine;

namespace Gameplay.Units.Interfaces
{
    public interface IAttackable : IHealthUser, IPositionUser
    {
        public string name {  get; }
        public Health Health { get; }
        public int ExperienceForKill {  get; }
    }
}
