/*
 * Moves one Character on top of the steering agent and adds two goals: following another character
 * or walking into an enterable. Each CustomUpdate re-aims at the followed character, re-applies
 * the enterable target, which enters it on arrival, and exits a building that is not the target.
 * The move methods clear both goals before setting their own. DestinationReached also enters when
 * the closest entrance is within twice ReachDistance.
 */
using System.Collections.Generic;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using UnityEngine;
using Utilities.Extensions;

namespace Gameplay.Units.Movements
{
    [RequireComponent(typeof(Character))]
    public class CharacterMovement : Agent, Controllers.IUpdatable
    {
        [SerializeField] private Character _character;

        private IEnterable _enterable;
        private Character _followedCharacter;

        
        
        public override void CustomUpdate()
        {
            base.CustomUpdate();
            
            if (_followedCharacter != null)
            {
                // Re-aims every update; base SetDestination ignores an unchanged raw position.
                SetDestination(_followedCharacter.Position);
            }

            // Re-applied each update so the character enters once it has arrived; SetTarget also
            // clears any followed character.
            if (_enterable.IsNull() == false)
                SetTarget(_enterable);
            
            // Runs after retargeting, so a character inside a building other than the target, or
            // with no target, leaves it.
            ExitBuilding();
        }
        

        protected override void DestinationReached()
        {
            if (_enterable.IsNull() == false)
            {
                var entrance = _enterable.GetClosestEntrance(Position);
                // Entering needs both arrival and the closest entrance within 2 units, twice
                // ReachDistance.
                if (HasReachedDestination() && IsNear(entrance, ReachDistance * 2))
                {
                    _character.Enter(_enterable);
                }
            }

            base.DestinationReached();
        }

        public void MoveTo(IEnterable building)
        {
            // SetTarget returns false when the character is already inside or has just entered, so
            // no walk is started.
            var stayInside = SetTarget(building);
            
            if(stayInside)
                SetDestination(building.GetClosestEntrance(Position));
        }


        public bool SetTarget(IEnterable enterable)
        {
            ResetTargets();
            _enterable = enterable;
            
            // Already inside this enterable: the target is kept and no movement is needed.
            if (_character.Enterable == _enterable)
                return false;

            var entrance = enterable.GetClosestEntrance(Position);
            if (HasReachedDestination() && IsNear(entrance, ReachDistance * 2))
            {
                _character.Enter(enterable);
                return false;
            }

            return true;
        }

        public void FollowCharacter(Character character)
        {
            ResetTargets();
            
            _followedCharacter = character;
            
            SetDestination(character.Position);
        }

        public override void MoveTo(Vector3 destination)
        {
            ResetTargets();
            
            SetDestination((destination));
        }

        public void MoveAlongPath(List<Vector3> path)
        {
            ResetTargets();
            
            SetPath(path);
        }

        public void MoveAlongPath(IEnterable enterable, List<Vector3> path)
        {
            var stayInside = SetTarget(enterable);
            
            if(stayInside)
                SetPath(path);
        }

        public override void ExtendPath(List<Vector3> path)
        {
            ResetTargets();
            base.ExtendPath(path);
        }

        public void ExtendPath(IEnterable enterable, List<Vector3> path)
        {
            // The result is ignored, so the path is extended even when the character entered or is
            // already inside.
            SetTarget(enterable);
            
            base.ExtendPath(path);
        }

        protected override void SetDestination(Vector3 destination, bool clampDestination = true)
        {
            // Non-infected characters stop their work animation when the clamped destination
            // changes.
            if (_character.Type != CharacterType.Infected && Destination != destination)
            {
                _character.AnimationController.StopWorkAnimation();
            }
            
            base.SetDestination(destination, clampDestination);
        }
        

        private void ExitBuilding()
        {
            if (_character.IsInsideEnterable() && _character.Enterable != _enterable)
            {
                _character.Exit();
            }
        }

        public override void StopMoving()
        {
            // Only following is cleared; an enterable target stays and is re-applied on the next
            // update.
            _followedCharacter = null;
            base.StopMoving();
        }

        private void ResetTargets()
        {
            _enterable = null;
            _followedCharacter = null;
        }


        protected override void Rotate()
        {
            // When standing still outside a building with an enemy in attack range, the character
            // turns toward it around the vertical axis only.
            if (!IsMoving() && !_character.IsInsideEnterable() && _character.FightModule.IsEnemyInAttackRange())
            {
                Vector3 direction = (_character.FightModule.Enemy.Position - Position).normalized;
                transform.rotation = Quaternion.Euler(0, Quaternion.RotateTowards(transform.rotation,
                        (direction == Vector3.zero) ? Quaternion.identity : Quaternion.LookRotation(direction),
                        RotationSpeed * Controllers.Time.TimeController.GameplayDeltaTime).eulerAngles.y
                    , 0);
            }
            else
            {
                base.Rotate();
            }
        }

        private void OnValidate()
        {
            _character = GetComponent<Character>();
            ModestTree.Assert.IsNotNull(_character);
        }
    }
}
