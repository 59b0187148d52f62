/*
 * Steered movement that is registered with the active AgentSimulator while enabled and builds its
 * velocity through a SteeringManager. CalculateVelocity layers separation, then seeking the
 * current destination or a turning point, then applies the accumulated steering force. When
 * TurnBackLikeVehicle is set and a path arrives while standing still, a path leading roughly
 * backward starts a vehicle-like turn. During that turn the unit seeks a point offset sideways
 * along the new direction while facing away from it, until it arrives or starts moving away.
 */
using System;
using System.Collections.Generic;
using Gameplay.Units.Movements.SteeringBehaviors;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using ModestTree;
using UnityEngine;
using UnityEngine.Serialization;
using Utilities.Extensions;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Movements
{
    public class Agent : Movement
    {
        
        
        private SteeringManager _steeringManager;
        
        
        private bool _isTurning;
        private Vector3 _turningPointPosition;
        private float _startDistanceToTurningPoint;
        
        [HideInInspector]
        public List<Agent> Neighbours = new List<Agent>();
        
        [HideInInspector]
        public List<Segment2> NeighboursWalls = new List<Segment2>();
        
        public bool SeparateFromNeighbours = false;
        
        public AgentSettings Settings;

        /// <summary>
        /// Is Unit performing Turning behavior 
        /// </summary>
        public bool IsTurning => _isTurning;
        public Vector3 TurningPosition => _turningPointPosition;
        
        protected override bool UpdatePositionInUpdate => false;

        protected override void Awake()
        {
            _steeringManager = new SteeringManager(this);
            
            base.Awake();
        }

        private void OnEnable()
        {
            AgentSimulator.Active.AddAgent(this);
        }

        private void OnDisable()
        {
            AgentSimulator.Active.RemoveAgent(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            AgentSimulator.Active.RemoveAgent(this);
        }

        protected override void OnPathFound(List<Vector3> path)
        {
            base.OnPathFound(path);
            
            // A turn starts only from standstill and when no turn is active; otherwise any turn in
            // progress is cancelled.
            if (Settings.TurnBackLikeVehicle && IsMoving() == false && _isTurning == false)
            {
                SetTurnBackAndAssignPathToFollower();
            }
            else
            {
                // Positive infinity keeps IsNear checks against the turning point false while no
                // turn is active.
                _turningPointPosition = Vector3.positiveInfinity;
                _isTurning = false;
            }
        }

        public override void CalculateVelocity()
        {
            
            
            // Forces applied earlier this frame take precedence: separation runs only when none
            // exist, and seeking runs only if separation also added none.
            if (_steeringManager.HasForcesApplied() == false)
            {
                if(SeparateFromNeighbours)
                    _steeringManager.Separation();

                if (_steeringManager.HasForcesApplied() == false)
                {
                    if (HasReachedDestination() == false)
                    {
                        if (_isTurning)
                        {
                            // During a turn the unit seeks the turning point with a stopping
                            // distance of 2.
                            _steeringManager.Seek(_turningPointPosition, 2, _turningPointPosition);
                        }
                        else
                        {
                            _steeringManager.Seek(CurrentDestination, Settings.StoppingDistance, Destination);
                        }
                    }
                }
            }

            if (_isTurning)
            {
                // The turn ends within 1 unit of the point, or once the squared distance exceeds
                // its start value, meaning the unit is moving away; Velocity becomes forward and
                // no force is applied this frame.
                if(IsNear(_turningPointPosition, 1) || _startDistanceToTurningPoint < (_turningPointPosition - Position).sqrMagnitude)
                {
                    _isTurning = false;
                    Velocity = transform.forward;
                    return;
                }
            }

            if (HasReachedDestination())
            {
                Velocity = Vector3.zero;
            }
            else
            {
                // Near the turning point the steering force call receives 150 instead of its
                // default.
                if (IsNear(_turningPointPosition, Settings.TurnBackDistance * 2))
                {
                    _steeringManager.ApplySteeringForce(150f);
                }
                else
                {
                    _steeringManager.ApplySteeringForce();
                }
            }
            
            
        }
        
        private void SetTurnBackAndAssignPathToFollower()
        {
            UpdateCurrentDestination();

            // The base velocity gives the direction toward the new path, which decides whether a
            // turn is needed.
            base.CalculateVelocity();

            Direction = Velocity.magnitude > 0.0f ? Velocity / Velocity.magnitude : Vector3.zero;

            // The current rotation flipped 180 degrees about up is the backward facing; a path
            // direction within TurnBackAngleThreshold of it starts a turn.
            if (Quaternion.Angle(transform.rotation * Quaternion.AngleAxis(180, Vector3.up), Quaternion.LookRotation(Direction)) < Settings.TurnBackAngleThreshold)
            {

                _isTurning = true;

                var t = Position;

                var right90 = Vector3.Cross(Direction, Vector3.up);
                right90 *= Settings.TurnBackDistance;


                // With TurnBackDistance 3 and Direction (0,0,1), right90 is (-3,0,0) and the
                // forward part is about 4.24, giving Position + (-3,0,4.24).
                _turningPointPosition = t + right90 + Direction * Mathf.Sqrt(2f * Settings.TurnBackDistance * Settings.TurnBackDistance);

                _startDistanceToTurningPoint = (_turningPointPosition - Position).sqrMagnitude;
            }
        }

        private void OnValidate()
        {
            Assert.IsNotNull(Settings);
        }

        protected override void Rotate()
        {
            if (!UpdateRotation)
                return;
            
            if (Destination == Position)
                return;

            if (_isTurning)
            {
                Direction = (_turningPointPosition - Position).normalized;

                // Negated, so during a turn the unit faces away from the turning point while
                // moving toward it.
                Direction *= -1;
                transform.rotation = Quaternion.RotateTowards(transform.rotation,
                    (Direction == Vector3.zero) ? Quaternion.identity : Quaternion.LookRotation(Direction),
                    RotationSpeed * Controllers.Time.TimeController.GameplayDeltaTime);
            }
            else
            {
                base.Rotate();
            }
        }
    }
}
