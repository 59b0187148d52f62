/*
 * Drives an immigrant group through a small state machine keyed on its ImmigrantsState. The group
 * walks toward the nearest headquarters entrance and announces itself through SignalBus signals.
 * Once accepted it goes to the headquarters; once declined it walks to the nearest spawn point and
 * marks itself for silent removal. The two controllers and the signal bus come from the tree's
 * injection step. Partial paths are on while the task runs; OnEnd turns them off and clears the
 * cached edge target, so a later run picks a new one.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers;
using Gameplay.Buildings;
using Gameplay.Immigrants;
using Gameplay.Signals;
using Gameplay.Units.Interfaces;
using UnityEngine;
using Zenject;
using TaskStatus = BehaviorDesigner.Runtime.Tasks.TaskStatus;

namespace Gameplay.Units.AI.Tasks
{
    [TaskCategory("Selrozo/Immigrants")]
    public class ImmigrantsBehavior : BehaviourAction<Group>
    {
        [Inject] private SpawnSystem.SpawnSystemController _spawnSystemController;
        [Inject] private StockroomsController _stockroomsController;
        [Inject] private SignalBus _signalBus;

        /// <summary>
        /// Chosen once per run in the Decline branch and kept, so the group keeps heading to the
        /// same point.
        /// </summary>
        private Vector3? _edgeOfMapTarget = null;


        public override void OnStart()
        {
            base.OnStart();
            Behaviour.Movement.CalculatePartialPaths = true;
        }

        public override TaskStatus OnUpdate()
        {
            // A group already marked for silent removal ends the task.
            if (Behaviour.MarkedToDestroySilence == true)
                return TaskStatus.Failure;

            // Hostility toward the player overrides any other state and sends the group away.
            if (Behaviour.AffiliationProvider.Get(Fraction.Player) == Affiliation.Hostile)
            {
                Behaviour.ImmigrantsState = ImmigrantsState.Decline;
            }

            // Runs before the switch so the fog setting follows any state change made just above.
            UpdateFogOfWarState();

            switch (Behaviour.ImmigrantsState)
            {
                case ImmigrantsState.WaitingForTransmission:
                    // Waits while other code handles the transmission; the group is not moved.
                    return TaskStatus.Running;
                case ImmigrantsState.None:
                {
                    // When IsInZone(20f) holds, the group stops. It fires ImmigrantsSpottedSignal
                    // before the transmission has played and ImmigrantsReachedHqSignal after it.
                    // Either signal fires again on every tick spent here while the state stays
                    // None.
                    if (Behaviour.IsInZone(20f))
                    {
                        Behaviour.StopMoving();
                        if (Behaviour.ImmigrantsTransmissionPlayed == false)
                            _signalBus.Fire(new ImmigrantsSpottedSignal(Behaviour));
                        else
                        {
                            _signalBus.Fire(new ImmigrantsReachedHqSignal(Behaviour));
                        }
                    }
                    else
                    {
                        // Being outside the zone after the transmission has played turns the group
                        // into a declining one.
                        if (Behaviour.ImmigrantsTransmissionPlayed)
                        {
                            Behaviour.ImmigrantsState = ImmigrantsState.Decline;
                            return TaskStatus.Running;
                        }

                        Behaviour.Movement.MoveTo(HeadquarterTarget());
                    }

                    return TaskStatus.Running;
                }

                case ImmigrantsState.Accepted:
                {
                    Vector3 headquarterTarget = HeadquarterTarget();
                    Behaviour.Movement.MoveTo(headquarterTarget);

                    // Arrival counts only while the current destination is the headquarters point
                    // itself, not some earlier target.
                    if (Behaviour.Movement.Destination == headquarterTarget && Behaviour.Movement.HasReachedDestination())
                    {
                        _signalBus.Fire(new ImmigrantsReachedHqSignal(Behaviour));
                        return TaskStatus.Success;
                    }
                    
                    break;
                }

                case ImmigrantsState.Decline:
                {
                    // The ??= operator calls GetClosestPoint only while the target is null, so the
                    // point is computed once per run from the position at that moment.
                    _edgeOfMapTarget ??= _spawnSystemController.GetClosestPoint(Behaviour.Position);

                    Behaviour.Movement.MoveTo(_edgeOfMapTarget.Value);

                    // Comparing a Vector3 with a Vector3? uses the lifted == operator, and Unity's
                    // Vector3 equality is approximate.
                    if (Behaviour.Movement.Destination == _edgeOfMapTarget && Behaviour.Movement.HasReachedDestination())
                    {
                        Behaviour.MarkToDestroySilence();
                        return TaskStatus.Success;
                    }

                    break;
                }
            }

            // Accepted and Decline end up here while the group is still on its way.
            return TaskStatus.Running;
        }

        private void UpdateFogOfWarState()
        {
            // Accepted immigrants stay visible in fog; all other states let fog hide them.
            if (Behaviour.ImmigrantsState == ImmigrantsState.Accepted)
            {
                Behaviour.FogOfWarHandler.DisableHidingInFog();
            }
            else
            {
                Behaviour.FogOfWarHandler.EnableHidingInFog();
            }
        }

        /// <summary>
        /// Targets the entrance of the nearest headquarters that is closest to the group. With no
        /// headquarters it falls back to the world origin.
        /// </summary>
        private Vector3 HeadquarterTarget()
        {
            Building hq = _stockroomsController.GetNearestHq(Behaviour.Position);

            if (hq == null)
                return Vector3.zero;
            
            return hq.GetClosestEntrance(Behaviour.Position);
        }

        public override void OnEnd()
        {
            base.OnEnd();
            
            Behaviour.Movement.CalculatePartialPaths = false;
            _edgeOfMapTarget = null;
        }
    }
}
