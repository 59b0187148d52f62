/*
 * Handles what the player group reacts to. Groups uncovered by fog of war and vehicles picked up
 * by the detector are passed on to the group. A collision with an immigrants group that is close
 * enough can fire an ImmigrantsSpottedSignal. The fog-of-war subscription made in the constructor
 * is removed only in Dispose, so Dispose has to be called when the behaviour is dropped.
 */
namespace Gameplay.CollisionDetections.Reactions
{
    using Core;
    using FogOfWar;
    using Gameplay.Immigrants;
    using Gameplay.Signals;
    using Gameplay.Units;
    using Gameplay.Units.Interfaces;
    using Vehicles;
    using UnityEngine;
    using Zenject;

    public class PlayerReactBehavior : CollisionReactBehaviour
    {
        private readonly FogOfWarBehavior _fogOfWarBehavior;
        private readonly ImmigrantsSettings _immigrantsSettings;
        private readonly SignalBus _signalBus;

        public PlayerReactBehavior(Group group, CollisionDetector collisionDetector, FogOfWarBehavior fogOfWarBehavior,
            ImmigrantsSettings immigrantsSettings, SignalBus signalBus) : base(group, collisionDetector)
        {
            _fogOfWarBehavior = fogOfWarBehavior;
            _immigrantsSettings = immigrantsSettings;
            _signalBus = signalBus;
        
            // Paired with the unsubscribe in Dispose. Without Dispose, the fog-of-war event keeps
            // a reference to this instance and keeps calling it.
            _fogOfWarBehavior.OnGroupUncovered += OnGroupUncovered;
        }

        public override void Dispose()
        {
            base.Dispose();
        
            _fogOfWarBehavior.OnGroupUncovered -= OnGroupUncovered;
        }

        private void OnGroupUncovered(IGroup group)
        {
            Group.ReactToGroupSpotted(group);
        }

        protected override void OnObjectDetected(global::Core.ExtendedMonoBehavior obj)
        {
            if (obj is Vehicle vehicle)
            {
                Group.ReactToVehicleSpotted(vehicle);
            }
        }

        protected override void OnObjectUndetected(global::Core.ExtendedMonoBehavior obj)
        {
        
        }

        protected override void OnGroupCollide(Group group)
        {
            // Only Immigrants has a reaction. The other listed fractions break at once, and a
            // fraction not listed also does nothing.
            switch (group.Fraction)
            {
                case Fraction.Player:
                case Fraction.Infected:
                case Fraction.Bandits:
                case Fraction.Army:
                case Fraction.Survivors:
                    break;
                case Fraction.Immigrants:
                    OnCollideImmigrants(group);
                    break;
            }
        }

        private void OnCollideImmigrants(Group immigrants)
        {
            // A collision alone is not enough, because the two group positions must also be within
            // DistanceToDetect. For example, 12 units apart with a setting of 10 returns here.
            if (Vector3.Distance(immigrants.Position, Group.Position) > _immigrantsSettings.DistanceToDetect)
                return;
        
            // Fires only for immigrants in the None state whose transmission has not been played.
            // Nothing here changes either value, so later collisions can fire the signal again.
            if (immigrants.ImmigrantsState == ImmigrantsState.None && !immigrants.ImmigrantsTransmissionPlayed)
            {
                _signalBus.Fire(new ImmigrantsSpottedSignal(immigrants));
            }
        }
    }
}
