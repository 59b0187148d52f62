/*
 * Steers a unit along a path. MoveTo asks the PathFinder for a route, and its found and failed
 * callbacks load or clear the PathFollower. The public per-tick methods UpdateCurrentDestination,
 * CalculateVelocity, Move and CustomUpdate are never called by this class itself; they pick the
 * next waypoint, build Velocity through a SteeringManager, move Position and track arrival. Speed
 * ramps toward a cap scaled by the pathfinding tag under the unit, a per-instance random factor
 * for workers, and group spacing. With a character attached, reaching an IEnterable target means
 * entering it, and being inside any other enterable makes it exit. Vehicle-like agents may first
 * reverse to a turning point beside them, and workers whose path fails are sent back to a
 * stockroom or their house while a RepathOverTimeHandler retries.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using Controllers.Weather;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.Units.Characters;
using Gameplay.Units.Movements.Paths;
using Gameplay.Units.Movements.SteeringBehaviors;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using Pathfinding;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units.Movements
{
    [RequireComponent(typeof(PathFinder), typeof(PathFollower))]
    public sealed class Movement : MonoBehaviour
    {
        /// <summary>
        /// Distance at which the turning point counts as reached in CalculateVelocity.
        /// </summary>
        private const float ReachDistance = 1f;

        private const float MaxSpeedVariance = 0.1f;

        [SerializeField] private PathFinder _pathFinder;

        [SerializeField] private PathFollower _pathFollower;

        /// <summary>
        /// Near waypoint from PathFollower.GetTarget. Move clamps each step to it, and seeking aims
        /// at it when not turning.
        /// </summary>
        public Vector3 currentDestination;

        public Vector3 FormationPoint;

        [SerializeField] private Character _character;

        /// <summary>
        /// When set, CalculateVelocity tries a separation force before falling back to seeking.
        /// </summary>
        public bool SeparateFromNeighbours;

        public AgentSettings Settings;

        /// <summary>
        /// Cap computed by the latest Move call. It stays 0 until the first move, so
        /// CurrentMaxSpeed falls back to MaxSpeed until then.
        /// </summary>
        private float _currentMaxSpeed;
        private IEnterable _enterableTarget;
        /// <summary>
        /// Cached in Awake so the per-tick code checks a bool instead of the serialized reference.
        /// </summary>
        private bool _hasCharacterAttached;
        private bool _isTurning;
        private int _nodeTag;
        private RepathOverTimeHandler _repathOverTimeHandler;
        private Vector3 _position;
        private float _speed;
        /// <summary>
        /// Drawn once in Awake from 0.9 to 1.1, and applied to the speed cap only for workers.
        /// </summary>
        private float _maxSpeedPersonalModifier;
        /// <summary>
        /// Set only by SetSpeedModifer. If it is still false at the end of Move, the modifier
        /// resets to 1.
        /// </summary>
        private bool _speedModiferUsedThisFrame;
        private float _speedModifer = 1f;

        /// <summary>
        /// Squared distance to the turning point when the turn began. If the current squared
        /// distance grows past it, the unit is moving away and the turn ends.
        /// </summary>
        private float _startDistanceToTurningPoint;

        /// <summary>
        /// Indexed by pathfinding node tag. A zero entry means the tag leaves speed unchanged.
        /// </summary>
        public float[] TagSpeedModifer = new float[32];
        private SteeringManager _steeringManager;
        /// <summary>
        /// Seconds spent stationary. After more than 2, _speed drops to 0 so the next move
        /// accelerates from rest.
        /// </summary>
        private float _timeNotMoving;
        private Vector3 _turningPointPosition;
        private Vector3 _velocity;

        private WeatherController _weatherController;

        public float MaxSpeed = 3f;
        /// <summary>
        /// Added to _speed once per Move call, scaled by TimeController.SpeedMultiplier rather than
        /// by delta time.
        /// </summary>
        public float Acceleration = 8f;

        [HideInInspector] public List<Movement> Neighbours = new List<Movement>();

        [HideInInspector] public List<Segment2> NeighboursWalls = new List<Segment2>();
        public float RotationSpeed = 240f;
        /// <summary>
        /// Latched by UpdateHasReachedDestination, and cleared whenever a path request is pending
        /// or a path is found.
        /// </summary>
        private bool _reachedDestination;
        /// <summary>
        /// One shared instance; the NnConstraint getter rebinds it to the Seeker on each access.
        /// </summary>
        private readonly NNConstraint _nnConstraint = NNConstraint.Walkable;

        public bool UpdateRotation = true;
        public bool UpdatePosition = true;

        public Vector3 Position
        {
            get => _position;
            // Goes through SetPosition so the transform and IsOnExpedition stay in step with the
            // stored value.
            private set => SetPosition(value);
        }

        public Vector3 Velocity { get; set; }

        public Vector3 Direction { get; private set; }

        public bool IsOnExpedition { get; private set; }

        public IEnterable EnterableTarget => _enterableTarget;

        public int NodeTag
        {
            get => _nodeTag;
            private set
            {
                // OnNodeTagChange fires only on a real change, not on every UpdateNodeTag call.
                if (_nodeTag == value)
                {
                    return;
                }

                _nodeTag = value;
                OnNodeTagChange?.Invoke(_nodeTag);
            }
        }

        public Vector3 Destination
        {
            get
            {
                // With no path this returns Position, which Rotate uses to skip rotating.
                return !_pathFollower.HavePath
                    ? Position
                    : _pathFollower.Path[_pathFollower.Path.Count - 1];
            }
        }

        public PathFinder PathFinder => _pathFinder;

        public bool PathFailed => _pathFinder.PathState == Movements.PathState.Failed;

        public PathState PathState => _pathFinder.PathState;

        public Seeker Seeker => _pathFinder.Seeker;

        public float CurrentMaxSpeed => _currentMaxSpeed <= 0 ? MaxSpeed : _currentMaxSpeed;
        public Vector2 PositionXZ => _position.ToVector2XZ();
        /// <summary>
        /// Can exceed 1, because the speed cap is multiplied by tag, personal and group factors.
        /// </summary>
        public float NormalizedSpeed => Velocity.magnitude / MaxSpeed;
        public Vector2 VelocityXZ => Velocity.ToVector2XZ();
        public IReadOnlyList<Vector3> Path => _pathFollower.Path;

        public PathFollower PathFollower => _pathFollower;

        public NNConstraint NnConstraint
        {
            get
            {
                _nnConstraint.SetSeekerConstraint(Seeker);
                return _nnConstraint;
            }
        }

        public float SpeedModifier => _speedModifer;

        public bool IsTurning => _isTurning;

        public Vector3 TurningPosition => _turningPointPosition;

        private void Awake()
        {
            _hasCharacterAttached = _character != null;

            _steeringManager = new SteeringManager(this);
            _repathOverTimeHandler = new RepathOverTimeHandler(this);

            // These subscriptions tie path results to this instance for its whole lifetime.
            _pathFinder.OnPathPending += OnPathPending;
            _pathFinder.OnPathFound += OnPathFound;
            _pathFinder.OnPathFailed += OnPathFailed;

            _maxSpeedPersonalModifier = Random.Range(0.9f, 1.1f);
        }

        private void OnPathPending()
        {
            _reachedDestination = false;
        }

        private void OnEnable()
        {
            // Registers only if a simulator exists when the component is enabled.
            if (AgentSimulator.Active)
            {
                AgentSimulator.Active.AddAgent(this);
            }
        }

        private void OnDisable()
        {
            AgentSimulator.Active.RemoveAgent(this);
            // Drops any lingering temporary modifier so a re-enabled unit starts at full speed.
            _speedModifer = 1f;
        }

        private void OnDestroy()
        {
            AgentSimulator.Active.RemoveAgent(this);
        }

        private void OnValidate()
        {
        }

        public event Action<int> OnNodeTagChange;

        public bool IsMoving()
        {
            return Velocity.sqrMagnitude > 0f;
        }

        public bool HavePath => _pathFollower.HavePath;
        public event Action OnDestinationReached;

        public void OnPathFound(Pathfinding.Path path)
        {
            // The retry timer stops on any found path, even an empty one that is then ignored.
            _repathOverTimeHandler.Stop();

            var vectorPath = path.vectorPath;
            if (vectorPath.IsNullOrEmpty())
            {
                return;
            }

            _pathFollower.SetPath(vectorPath);

            _reachedDestination = false;
            // The reverse manoeuvre is considered only from a standstill and when not already
            // turning, so a moving unit just follows the new path.
            if (Settings.TurnBackLikeVehicle && !IsMoving() && !_isTurning)
            {
                SetTurnBackAndAssignPathToFollower();
                return;
            }

            // Positive infinity keeps every IsNear check against the turning point false until a
            // new turn is set.
            _turningPointPosition = Vector3.positiveInfinity;
            _isTurning = false;
        }

        private void OnPathFailed()
        {
            _pathFollower.ClearPath();

            ForceGoBack();
        }

        /// <summary>
        /// Only workers whose target is a stockroom or their own house are sent back. The path is
        /// set to that building's closest entrance directly, without a pathfinding request.
        /// </summary>
        private void ForceGoBack()
        {
            if (!_hasCharacterAttached || !_character.IsWorker)
            {
                return;
            }

            if (EnterableTarget is Building building)
            {
                if (building.IsStockroom() || building == _character.HouseData.House)
                {
                    _pathFollower.SetPath(building.GetClosestEntrance(Position));
                    _repathOverTimeHandler.Start();
                }
            }
        }

        /// <summary>
        /// Order per tick: retry timer, rotation, entering a target within 3 units of its closest
        /// entrance, the arrival check (which sees the entry just made), then leaving any enterable
        /// that is not the target.
        /// </summary>
        public void CustomUpdate()
        {
            if (!enabled)
            {
                return;
            }

            _repathOverTimeHandler.CustomUpdate();

            Rotate();

            var hasEnterableTarget = !_enterableTarget.IsNull();

            if (hasEnterableTarget && _hasCharacterAttached && _enterableTarget != _character.Enterable)
            {
                var entrance = _enterableTarget.GetClosestEntrance(Position);
                if (IsNear(entrance, 3f))
                {
                    _character.Enter(_enterableTarget);
                }
            }

            UpdateHasReachedDestination(hasEnterableTarget);

            ExitBuilding();
        }

        private void UpdateHasReachedDestination(bool hasEnterableTarget)
        {
            // Without a character-held target, arrival means the last request succeeded and the
            // follower has used up its path. With a target and a character, arrival means being
            // inside that target.
            var hasReachedDestination = PathState == PathState.Success && !_pathFollower.HavePath;

            if (_hasCharacterAttached && hasEnterableTarget)
            {
                hasReachedDestination = _enterableTarget == _character.Enterable;
            }

            if (hasReachedDestination == _reachedDestination)
            {
                return;
            }

            _reachedDestination = hasReachedDestination;
            // OnDestinationReached fires once per false-to-true change, not on every tick spent at
            // the destination.
            if (_reachedDestination)
            {
                OnDestinationReached?.Invoke();
            }
        }

        public void AddWeatherController(WeatherController controller)
        {
            _weatherController = controller;
        }

        /// <summary>
        /// Keeps the current destination but recomputes the start, so a unit inside a building
        /// starts from its entrance.
        /// </summary>
        public void Repath()
        {
            if (_hasCharacterAttached)
            {
                _character.WorkModule.OnRepath();
            }

            _pathFinder.Repath(GetPathStartPosition(Destination));
        }

        private bool IsNear(Vector3 target, float distance = 0.1f)
        {
            return Vector3.Distance(_position, target) < distance;
        }

        public void MoveTo(Vector3 destination)
        {
            ResetTargets();
            SetDestination(destination);
        }

        /// <summary>
        /// Aims at the entrance closest to the unit's current position; CustomUpdate later enters
        /// the target when near it.
        /// </summary>
        public void MoveTo(IEnterable enterable)
        {
            SetTarget(enterable);
            SetDestination(enterable.GetClosestEntrance(Position));
        }

        private void SetDestination(Vector3 destination)
        {
            _pathFinder.FindPath(GetPathStartPosition(destination), destination, false);
        }

        /// <summary>
        /// Clears velocity, cancels any pending request and drops the path, so nothing resumes
        /// movement until a new MoveTo.
        /// </summary>
        public void StopMoving()
        {
            Velocity = Vector3.zero;

            _pathFinder.CancelCurrentPathRequest();

            _pathFollower.ClearPath();
        }

        public void SetPathFindingState(bool state)
        {
            _pathFinder.enabled = state;
        }

        public void UpdateCurrentDestination()
        {
            // Look-ahead equals one tick of travel at MaxSpeed, for example 3 × 0.02 = 0.06 units
            // at the default speed and a 0.02 s tick.
            SetCurrentDestination(_pathFollower.GetTarget(_position, MaxSpeed * TimeController.GameplayDeltaTime));
        }

        public void Move()
        {
            // Units inside an enterable neither move nor accumulate idle time.
            if (_hasCharacterAttached && _character.IsInsideEnterable())
            {
                return;
            }

            if (!IsMoving())
            {
                _timeNotMoving += TimeController.GameplayDeltaTime;
                if (_timeNotMoving > 2f)
                {
                    _timeNotMoving = 0f;
                    _speed = 0f;
                }

                return;
            }

            if (_hasCharacterAttached && _character.Type != CharacterType.Infected)
            {
                _character.AnimationController.StopWorkAnimation();
            }

            // Off-map units skip tag sampling, so map tag speed modifiers do not apply to them.
            if (!IsOnExpedition)
            {
                UpdateNodeTag();

                UpdateSpeedModifierBaseOnNode();
            }

            Vector3 target;
            if (IsTurning)
            {
                // While reversing, the cap comes from the agent settings in km/h, converted by the
                // map to world units per second.
                _currentMaxSpeed = MapEssentials.Map.ConvertKphToUps(Settings.TurnBackMaxSpeedInKph) * _speedModifer;
                target = TurningPosition;
            }
            else
            {
                _currentMaxSpeed = MaxSpeed * _speedModifer;
                target = currentDestination;
            }

            if (_hasCharacterAttached && _character.IsWorker)
            {
                _currentMaxSpeed *= _maxSpeedPersonalModifier;
            }

            var max = _currentMaxSpeed;

            // Accelerating example: _speed 0, Acceleration 8, multiplier 1, cap 3 gives 3 in one
            // call. Above a lowered cap, speed falls by 8 per call but never below the cap.
            if (_speed <= max)
            {
                _speed = Mathf.Clamp(_speed + Acceleration * TimeController.SpeedMultiplier, 0f,
                    max);
            }
            else
            {
                _speed = Mathf.Clamp(_speed - Acceleration * TimeController.SpeedMultiplier, max,
                    _speed);
            }

            // CalculateVelocity supplies only the direction here; the magnitude is replaced by the
            // ramped speed times the group catch-up factor.
            Velocity = Velocity.normalized * (_speed * GetDistanceFromGroupModifer());
            // The step is clamped to the remaining distance to the target, so a waypoint or
            // turning point is never overshot.
            var displacement =
                Vector3.ClampMagnitude(Velocity * TimeController.GameplayDeltaTime, (target - Position).magnitude);

            Position = Position + displacement;

            if (!_speedModiferUsedThisFrame)
            {
                _speedModifer = 1f;
            }

            _speedModiferUsedThisFrame = false;
        }

        /// <summary>
        /// Positive distance means this unit has more path left than the group average, so it is
        /// lagging and gets up to 1.5× speed. For example, radius 2 and distance 3 give Clamp01(3)
        /// = 1 and a factor of 1.5. Below the radius the factor is 1.
        /// </summary>
        private float GetDistanceFromGroupModifer()
        {
            if (_character == null || !_character.IsInGroup)
            {
                return 1f;
            }

            var distance = _character.Movement.PathFollower.PathLength - _character.Group.Movement.AveragePathLength;

            var groupCurrentRadius = _character.Group.Radius;
            if (distance < groupCurrentRadius)
            {
                return 1f;
            }

            return Mathf.Lerp(1f, 1.5f, Mathf.Clamp01(distance / _character.Group.Radius * 2f));
        }

        private void UpdateNodeTag()
        {
            var nodeInfo = PathfindingUtils.GetNearest(Position);

            var nodeTag = -1;
            // A nearest node further than 10 units (squared 100) gives tag -1, meaning no tag.
            if (nodeInfo.distanceCostSqr < 100f)
            {
                nodeTag = (int) nodeInfo.node.Tag;
            }

            // At or below zero temperature, tag 2 is read as tag 0.
            if (nodeTag == 2 && _weatherController.CurrentWeather.temperature <= 0f)
            {
                nodeTag = 0;
            }

            NodeTag = nodeTag;
        }

        private void UpdateSpeedModifierBaseOnNode()
        {
            var nodeTag = NodeTag;
            // Group members other than the first follow the first character's tag, so the group
            // gets one shared modifier.
            if (_hasCharacterAttached && _character.IsInGroup && _character != _character.Group.Characters[0])
            {
                nodeTag = _character.Group.Characters[0].Movement.NodeTag;
            }

            if (nodeTag != -1 && TagSpeedModifer[nodeTag] != 0f)
            {
                SetSpeedModifer(TagSpeedModifer[nodeTag]);
            }
        }

        /// <summary>
        /// Lowest value wins within a frame. For example, 0.5 then 0.8 keeps 0.5, and it lasts only
        /// through the next Move.
        /// </summary>
        public void SetSpeedModifer(float modifier)
        {
            if (modifier < _speedModifer)
            {
                _speedModifer = modifier;
                _speedModiferUsedThisFrame = true;
            }
        }

        /// <summary>
        /// Overwrites without the lowest-wins check. It also does not mark the frame, so the end of
        /// the next Move resets it to 1.
        /// </summary>
        public void SetTempSpeedModifier(float modifier)
        {
            _speedModifer = modifier;
        }

        /// <summary>
        /// For example, speed 4 and subtracting 1 gives a fraction of 0.25, so velocity becomes 3.
        /// Subtracting 4 or more stops the unit. _speed is synced so Move does not ramp straight
        /// back.
        /// </summary>
        public void ReduceSpeed(float velocityToSubtract)
        {
            // A zero velocity leaves nothing to reduce.
            var magnitude = Velocity.magnitude;
            var fraction = magnitude > 0f ? Mathf.Clamp(velocityToSubtract, 0f, magnitude) / magnitude : 0f;
            Velocity *= 1f - fraction;
            _speed = Velocity.magnitude;
        }

        public void CalculateVelocity()
        {
            // Forces already applied this tick take precedence. Seeking happens only if separation
            // added nothing and the unit has not arrived.
            if (!_steeringManager.HasForcesApplied())
            {
                if (SeparateFromNeighbours)
                {
                    _steeringManager.Separation();
                }

                if (!_steeringManager.HasForcesApplied() && !HasReachedDestination())
                {
                    if (_isTurning)
                    {
                        // The turning point is both the target and the end point, with a fixed
                        // stopping distance of 2.
                        _steeringManager.Seek(_turningPointPosition, 2f, _turningPointPosition);
                    }
                    else
                    {
                        _steeringManager.Seek(currentDestination, Settings.StoppingDistance, Destination);
                    }
                }
            }

            if (_isTurning)
            {
                // The turn ends on reaching the point or on moving further from it than at the
                // start. Velocity then becomes the unit's forward direction.
                if (IsNear(_turningPointPosition, ReachDistance)
                    || _startDistanceToTurningPoint < (_turningPointPosition - Position).sqrMagnitude)
                {
                    _isTurning = false;
                    Velocity = transform.forward;
                    return;
                }
            }

            if (HasReachedDestination())
            {
                Velocity = Vector3.zero;
                return;
            }

            // The stored turning point keeps its value after a turn ends until the next found path
            // resets it. While within twice TurnBackDistance of it, a stronger steering force of
            // 150 is used.
            if (IsNear(_turningPointPosition, Settings.TurnBackDistance * 2f))
            {
                _steeringManager.ApplySteeringForce(150f);
                return;
            }

            _steeringManager.ApplySteeringForce();
        }

        public bool HasReachedDestination()
        {
            return _reachedDestination;
        }

        public void Teleport(Vector3 position, bool stopMoving = true)
        {
            Position = position;
            if (stopMoving)
            {
                StopMoving();
            }
        }

        public Vector3 GetPathStartPosition(Vector3 destination)
        {
            // Outside any enterable, paths start at the unit's own position; inside one, at its
            // entrance closest to the destination.
            if (!_hasCharacterAttached)
            {
                return Position;
            }

            if (_character.Enterable.IsNull())
            {
                return Position;
            }

            return _character.Enterable.GetClosestEntrance(destination);
        }

        private void SetPosition(Vector3 to)
        {
            _position = to;
            transform.position = to;

            // Leaving the map's XZ bounds marks the unit as on expedition.
            IsOnExpedition = !MapEssentials.Map.Bound.Contains(PositionXZ);
        }

        private void Rotate()
        {
            if (!UpdateRotation)
            {
                return;
            }

            // Facing an enemy in range while stationary takes priority over path-based rotation.
            if (RotateTowardsEnemy())
            {
                return;
            }

            if (Destination == Position)
            {
                return;
            }

            if (_isTurning)
            {
                Direction = (_turningPointPosition - Position).normalized;
                // Negated so the unit faces away from the turning point while it backs toward it.
                Direction *= -1f;
                transform.rotation = Quaternion.RotateTowards(transform.rotation,
                    Direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(Direction),
                    RotationSpeed * TimeController.GameplayDeltaTime);
                return;
            }

            var magnitude = Velocity.magnitude;
            if (magnitude <= 0)
            {
                return;
            }

            Direction = magnitude > 0 ? Velocity / magnitude : Vector3.zero;
            // Only the yaw is kept, so the unit never pitches or rolls toward its heading.
            transform.rotation = Quaternion.Euler(0f, Quaternion.RotateTowards(transform.rotation,
                Direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(Direction),
                RotationSpeed * TimeController.GameplayDeltaTime).eulerAngles.y, 0f);
        }

        private bool RotateTowardsEnemy()
        {
            if (!_hasCharacterAttached)
            {
                return false;
            }

            if (!IsMoving() && _character.FightModule.IsEnemyInAttackRange())
            {
                var direction = (_character.FightModule.Enemy.Position - Position).normalized;
                transform.rotation = Quaternion.Euler(0f, Quaternion.RotateTowards(transform.rotation,
                    direction == Vector3.zero
                        ? Quaternion.identity
                        : Quaternion.LookRotation(direction),
                    RotationSpeed * TimeController.GameplayDeltaTime).eulerAngles.y, 0f);

                return true;
            }

            return false;
        }

        private void ResetTargets()
        {
            _enterableTarget = null;
        }

        private void ExitBuilding()
        {
            if (!_hasCharacterAttached)
            {
                return;
            }

            // This also fires when the target is null, so clearing the target makes the character
            // leave its building.
            if (_character.IsInsideEnterable() && _character.Enterable != _enterableTarget)
            {
                _character.Exit();
            }
        }

        public void SetTarget(IEnterable enterable)
        {
            ResetTargets();
            _enterableTarget = enterable;
        }

        /// <summary>
        /// Turns only if the desired heading is within TurnBackAngleThreshold degrees of the unit's
        /// rear facing, that is, when the path starts behind it.
        /// </summary>
        private void SetTurnBackAndAssignPathToFollower()
        {
            UpdateCurrentDestination();

            CalculateVelocityWithoutSteering();

            Direction = Velocity.magnitude > 0 ? Velocity / Velocity.magnitude : Vector3.zero;

            if (!(Quaternion.Angle(transform.rotation * Quaternion.AngleAxis(180f, Vector3.up),
                Direction == Vector3.zero ? Quaternion.identity : Quaternion.LookRotation(Direction))
                < Settings.TurnBackAngleThreshold))
            {
                return;
            }

            _isTurning = true;
            var position = Position;
            // Cross with up gives a horizontal perpendicular to Direction.
            var right = Vector3.Cross(Direction, Vector3.up);
            right *= Settings.TurnBackDistance;
            // The point lies TurnBackDistance sideways and √2·TurnBackDistance along Direction.
            // For example, a distance of 2 gives offsets of 2 and about 2.83, about 3.46 from the
            // unit.
            _turningPointPosition = position + right +
                                    Direction *
                                    Mathf.Sqrt(2f * Settings.TurnBackDistance * Settings.TurnBackDistance);
            _startDistanceToTurningPoint = (_turningPointPosition - Position).sqrMagnitude;
        }

        /// <summary>
        /// Gives a heading toward the current waypoint at MaxSpeed. At the final point the velocity
        /// is limited to the remaining offset, so a short gap gives a short vector.
        /// </summary>
        private void CalculateVelocityWithoutSteering()
        {
            var delta = currentDestination - Position;
            if (delta == Vector3.zero)
            {
                Velocity = Vector3.zero;
                return;
            }

            var desiredVelocity = delta.normalized * MaxSpeed;

            if (currentDestination != Destination)
            {
                Velocity = desiredVelocity;
                return;
            }

            if (delta.sqrMagnitude < MaxSpeedVariance)
            {
                Velocity = Vector3.ClampMagnitude(delta, MaxSpeedVariance);
            }

            Velocity = delta.sqrMagnitude < desiredVelocity.sqrMagnitude ? delta : desiredVelocity;
        }

        private void SetCurrentDestination(Vector3 value)
        {
            currentDestination = value;
        }
    }
}
