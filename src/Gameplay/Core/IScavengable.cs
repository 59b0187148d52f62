/*
 * Contract for objects a character can scavenge. It exposes the scavenge work, a progress value
 * and a scavenged check, and raises OnScavenged with the object itself as the argument.
 */
using System;
using Gameplay.Scavenge;
using Gameplay.Units.Characters;

namespace Gameplay.Core
{
    public interface IScavengable
    {
        public event Action<IScavengable> OnScavenged;
        public ScavengeWork ScavengeWork{ get; }
        public void Scavenge( Character character );
        public bool CanScavenge();
        public float GetScavengeProgress();
        public bool IsScavenged();
    }
    
}
