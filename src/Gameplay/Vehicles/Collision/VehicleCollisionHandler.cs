/*
 * Resolves a vehicle hitting a character. It drops hits on characters that can't be struck or that
 * belong to a group the vehicle's owner doesn't treat as hostile. It then scales damage, push
 * distance and the vehicle's speed loss by the vehicle's speed fraction and by how head-on the hit
 * is. A killing hit lands at once. Otherwise the character slides along the push vector for one
 * second and takes the damage when the slide ends. In every applied hit the vehicle is slowed and
 * the character is told it was attacked by the owner's first character.
 */
using System.Linq;
using DG.Tweening;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Movements;
using UnityEngine;

namespace Gameplay.Vehicles.Collision
{
    [RequireComponent(typeof(Character))]
    public class VehicleCollisionHandler : MonoBehaviour, ICanCollideWithVehicle
    {
        [SerializeField] private Character _character;
        public Movement Movement => _character.Movement;
        
        /// <summary>
        /// Fixed value, independent of the character or its data.
        /// </summary>
        public float GetMass()
        {
            return 70;
        }
 
        public void OnCollidedWithVehicle(Vehicle vehicle)
        {
            if (!vehicle.Owner)
                return;
            
            if (!CanBeHitByCar(_character))
                return;
            
            // Characters outside a group pass this check; grouped ones are hit only when the owner
            // regards the group's fraction as Hostile.
            if (_character.IsInGroup && vehicle.Owner.AffiliationProvider.Get(_character.Group.Fraction) != Affiliation.Hostile)
                return;

            float collisionAngle = GetCollisionAngle(vehicle.GetPosition(), vehicle.Movement.Direction);
            // Speed fraction times angle factor: at half of MAXSpeed, a 45° angle and
            // MaxCollisionDamage 100, damage = 100 × 0.5 × 0.5 = 25. At 90° or wider the factor is
            // zero or negative.
            float collisionDamage = vehicle.Data.MaxCollisionDamage * vehicle.Movement.Velocity.magnitude / vehicle.Data.MAXSpeed * (1 - collisionAngle / 90f);
            collisionDamage = collisionDamage < vehicle.VehiclesConfig.minCollisionDamage ? 0 : collisionDamage;

            if(collisionAngle >= 90f || collisionDamage <= 0)
                return;

            Vector3 pushVector = GetPushVector(vehicle, collisionAngle);
            // A killing hit skips the push tween, so the damage isn't delayed.
            if (collisionDamage >= _character.Health.Hp)
            {
                _character.SubtractHp(collisionDamage, SubtractionHpReason.Vehicle);
            }
            else
            {
                // Damage is deferred to the tween's completion, so the character keeps its HP
                // while being pushed.
                transform.DOMove(transform.position + pushVector, 1f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _character.SubtractHp(collisionDamage, SubtractionHpReason.Vehicle);
                });
            }

            // Computed after the damage branch, so the vehicle slows whether or not the character
            // died.
            float velocityLost = vehicle.Movement.Velocity.magnitude / vehicle.Data.MAXSpeed * (1 - collisionAngle / 90f) * vehicle.Data.MaxVelocityLostAfterCollision;
            velocityLost = velocityLost < vehicle.VehiclesConfig.minVelocityLostAfterCollision ? 0 : velocityLost;
            vehicle.Movement.ReduceSpeed(velocityLost);

            if (vehicle.VehiclesConfig.showDebugMessages) Debug.Log($"Infected hit! damage: {collisionDamage}, vehicle velocity lost: {velocityLost}, infected pushed: {pushVector.magnitude}");

            if (vehicle.Owner.Characters.FirstOrDefault() != null)
            {
                _character.OnAttackedByEnemy(vehicle.Owner.Characters[0]);
            }
        }

        private bool CanBeHitByCar(Character c)
        {
            if (c.IsWorker)
                return false;
            
            if (c.IsDead())
                return false;
            
            if (c.IsInsideEnterable())
                return false;
            
            if (c.IsInGroup && c.Group.StateMachine.InState(global::Core.States.StateType.Hiding))
                return false;

            return true;
        }

        private float GetCollisionAngle(Vector3 vehiclePosition, Vector3 vehicleDirection)
        {
            // Angle between the travel direction and the direction from the vehicle to the
            // character: 0 means straight ahead, 90 means beside it.
            Vector3 infectedRelativeToVehicle = transform.position - vehiclePosition;
            infectedRelativeToVehicle.Normalize();
            return Mathf.Abs(Vector3.Angle(vehicleDirection, infectedRelativeToVehicle));
        }

        private Vector3 GetPushVector(Vehicle vehicle, float collisionAngle)
        {
            Vector3 pushVector = transform.position - vehicle.GetPosition();
            pushVector.Normalize();
            // if car rams infected from behind
            if (collisionAngle == 0)
            {
                pushVector = vehicle.Movement.Direction;
            }

            float pushDistance = vehicle.Movement.Velocity.magnitude / vehicle.Data.MAXSpeed * (1 - collisionAngle / 90f) * vehicle.Data.MaxPushDistance;
            // The minimum is applied before the raycast, so a nearby building can still shorten
            // the push below it.
            pushDistance = pushDistance < vehicle.VehiclesConfig.minPushDistance ? vehicle.VehiclesConfig.minPushDistance : pushDistance;
            var mask = LayerMask.GetMask("Building");
            if (Physics.Raycast(transform.position, pushVector, out RaycastHit hit, pushDistance, mask))
            {
                // Stops the push at the hit point on the Building layer, so the character isn't
                // moved through the building.
                pushDistance = (transform.position - hit.point).magnitude;
            }
            pushVector *= pushDistance;
            return pushVector;
        }
        
        private void OnValidate()
        {
            // Refills the reference in the editor whenever the component is validated.
            _character = GetComponent<Character>();
        }
    }
}
