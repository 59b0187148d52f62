/*
 * Moves a pooled marker across the map until it is turned into a real group of characters. After
 * OnSpawned, the point rolls whether it moves in the active phase, picks a target and subscribes
 * to time-of-day changes. Update then walks it toward that target, either straight or along an A*
 * path, and picks a new target on arrival. ConvertToGroup sets up the injected GroupBuilder from
 * saved info or from spawn data and builds the group, or moves the point to a random map edge when
 * it cannot. Dispose unsubscribes, returns the point to its pool and raises OnDisposed so the
 * owner can drop it.
 */
using System;
using Cameras;
using Controllers;
using Controllers.Time;
using Controllers.Weather;
using Core;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Enemy;
using Gameplay.Units.Movements.Paths;
using JetBrains.Annotations;
using MapEssentials;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;
using Gameplay.Units.Movements;

namespace Gameplay.Units.Spawning
{
    [RequireComponent(typeof(SphereCollider), typeof(PathFollower))]
    public class GroupSpawnPoint : ExtendedMonoBehavior, IPoolable<Vector3, IMemoryPool>, IDisposable
    {
        /// <summary>
        /// Shared by every spawn point: when true, each one draws Settings.DebugMesh at its
        /// position every frame, scaled to its collider radius, in the active game camera.
        /// </summary>
        public static bool InGameVisualization;
        /// <summary>
        /// Radius used when a point in its resting phase looks for an abandoned building to head
        /// to.
        /// </summary>
        private const int BuildingsSearchRadius = 50;
        
        [Inject] private GroupBuilder            _groupBuilder;
        [Inject] private GroupSpawnDataController _groupSpawnDataController;
        [Inject] private TimeController          _timeController;
        [Inject] private GroupsConfig            _groupsConfig;
        [Inject] private WeatherController       _weatherController;

        [SerializeField] private PathFollower _pathFollower;
        [SerializeField] private bool         _usePaths;
        [SerializeField] private bool         _attackHq;

        private Settings            _settings;
        private IMemoryPool         _pool;
        private Vector3             _target;
        private float               _speed;
        private float               _chanceToMoveDuringDay;
        /// <summary>
        /// Whether the point moves in the active phase (see CanMove); when false, it moves in the
        /// other phase instead.
        /// </summary>
        private bool                _moveDuringDay;
        /// <summary>
        /// Set only by SetGroupInfo for points restored from a save. When present, ConvertToGroup
        /// rebuilds that group and DetermineMoveDuringDay keeps the loaded flag.
        /// </summary>
        private GroupSerializedInfo _groupSerializedInfo;
        /// <summary>
        /// Guards ConvertToGroup against running twice; it is cleared on spawn and when the point
        /// is moved to an edge.
        /// </summary>
        private bool                _convertingToGroup;
        private int                 _buildingLayerMask;
        /// <summary>
        /// Reused buffer for the building overlap query, so at most 30 colliders are examined per
        /// search.
        /// </summary>
        private readonly Collider[] _result = new Collider[30];

        public event Action<GroupSpawnPoint> OnDisposed;
        
        private void Awake()
        {
            _buildingLayerMask = LayerMask.GetMask("Building");
            _pathFollower = GetComponent<PathFollower>();
        }

        [Inject]
        public void Inject(Settings settings)
        {
            _settings              = settings;
            // Speed is converted once, here, so later changes to Settings.Speed are not picked up
            // by this point.
            _speed                 = MapEssentials.Map.ConvertKphToUps(_settings.Speed);
            _chanceToMoveDuringDay = settings.ChanceToMoveDuringDay;
        }

        /// <summary>
        /// Distances here are squared, so the threshold of 2 means about 1.41 units. A new target
        /// is chosen only on arrival while CanMove holds. Movement happens only while farther than
        /// the threshold, so a point at exactly squared distance 2 neither moves nor retargets.
        /// </summary>
        private void Update()
        {
            var ts = transform;

            if (InGameVisualization)
            {
                var trs = Matrix4x4.TRS(ts.position, ts.rotation,
                                        Vector3.one * GetComponent<SphereCollider>().radius);
                Graphics.DrawMesh(_settings.DebugMesh, trs, _settings.DebugMaterial, 0, GameCamera.Active.UnityCamera);
            }

            var currentPosition = ts.position;
            
            // With paths on, the step direction comes from the path follower, but arrival is still
            // judged against _target itself.
            var direction = _usePaths ?
                _pathFollower.GetTarget(currentPosition, _speed * TimeController.GameplayDeltaTime) - currentPosition
                : _target - currentPosition;

            var dist = (_target - currentPosition).sqrMagnitude;
            if (dist < 2 && CanMove())
            {
                FindTarget(currentPosition);
            }

            if (dist > 2)
            {
                ts.Translate(direction.normalized * (_speed * TimeController.GameplayDeltaTime));
            }
        }

        private void RefreshTarget()
        {
            FindTarget(transform.position);
        }
        
        /// <summary>
        /// A point that may move heads for either the headquarters entrance closest to it or a
        /// random spot. A resting point looks for the nearest abandoned building within 50 units
        /// and falls back to a random spot. With paths on, an A* request is queued and the follower
        /// receives the route asynchronously in PathFound.
        /// </summary>
        private void FindTarget(Vector3 currentPosition)
        {
            if (CanMove())
            {
                if (_attackHq)
                {
                    _target = BuildingsController.MainHeadquarter.GetClosestEntrance(transform.position);
                }
                else
                {
                    FindRandomTargetInMapBound();
                }
            }
            else
            {
                FindBuildingTarget(currentPosition, BuildingsSearchRadius);
            }

            if (_usePaths)
            {
                AstarPath.StartPath(
                    Pathfinding.ABPath.Construct(transform.position, _target, PathFound));
            }
        }

        private void PathFound(Pathfinding.Path path)
        {
            _pathFollower.SetPath(path.vectorPath);
        }

        /// <summary>
        /// The active phase is day without a mega storm, or night under a super moon. In that phase
        /// the result is _moveDuringDay; in every other phase it is the opposite. So a point with
        /// the flag false moves on ordinary nights and on mega-storm days, and rests otherwise.
        /// </summary>
        private bool CanMove()
        {
            if (_timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Day && !_weatherController.CurrentWeather.IsMegaStorm() || _timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Night && _weatherController.CurrentWeather.IsSuperMoon())
                return _moveDuringDay;
            return !_moveDuringDay;
        }

        /// <summary>
        /// Queries Building-layer colliders around the transform and keeps the interactable
        /// Abandoned building nearest to currentPosition by squared distance. On a match it sets
        /// _target to that building and returns it. With no hits or no abandoned building, it sets
        /// a random target and returns null, so _target is refreshed either way.
        /// </summary>
        private Building FindBuildingTarget(Vector3 currentPosition, float radius)
        {
            var hits = Physics.OverlapSphereNonAlloc(transform.position, radius, _result, _buildingLayerMask);
            if (hits > 0)
            {
                var distance = Mathf.Infinity;
                Building closest = null;
                for (var i = 0; i < hits; i++)
                {
                    if (_result[i].TryGetComponent<Building>(out var building) && building.IsInteractable)
                    {
                        if (building.StateMachine.CurrentState.StateType == StructureStateType.Abandoned &&
                            (currentPosition - building.Position).sqrMagnitude < distance)
                        {
                            closest = building;
                            distance = (currentPosition - building.Position).sqrMagnitude;
                        }
                    }
                }

                if (closest == null)
                {
                    FindRandomTargetInMapBound();
                }
                else
                {
                    _target = closest.transform.position;
                    return closest;
                }
            }
            else
            {
                FindRandomTargetInMapBound();
            }

            return null;
        }

        /// <summary>
        /// Offsets the current position in the XZ plane by a random direction, scaled by a random
        /// distance between MinDistanceToTarget and MaxDistanceToTarget. The result is then clamped
        /// to the map bound.
        /// </summary>
        private void FindRandomTargetInMapBound()
        {
            var direction = transform.position + RandomExtensions.InsideUnitCircle3XZ *
                            Random.Range(_settings.MinDistanceToTarget, _settings.MaxDistanceToTarget);
            _target = MapEssentials.Map.Bound.Clamp(direction);
        }

        /// <summary>
        /// A building within 5 units makes the group start inside it; otherwise the group is placed
        /// at the nearest pathfinding node. The building search also overwrites _target. Both
        /// failure paths (no matching spawn data, or standing on a water node) move the point to an
        /// edge and reset the guard, so a later call can retry. On success the point disposes
        /// itself back to its pool.
        /// </summary>
        public void ConvertToGroup()
        {
            if (_convertingToGroup)
                return;

            _convertingToGroup = true;

            var translate = transform.position;
            var target    = FindBuildingTarget(translate, 5);
            var inBuilding        = target != null;
            var fromInfo = _groupSerializedInfo != null;

            var center = PathfindingUtils.GetNearest(translate).position;
            
            // Clears any configuration left in the injected builder before this group is set up.
            _groupBuilder.Clear();
            
            GroupSpawnData data = null;

            if (fromInfo)
            {
                CreateGroupFrom(_groupSerializedInfo);
            }
            else
            {
                data                = CreateGroup(inBuilding);
                
                if (data == null)
                {
                    MoveToEdge();
                    return;
                }
            }
            
            // This check runs after the builder has been configured. On a water node nothing is
            // built, and a saved group keeps its _groupSerializedInfo for the retry.
            var nearNode = PathfindingUtils.GetNearest(transform.position);
            if (nearNode.node != null && PathfindingUtils.IsWaterNode(nearNode.node))
            {
                MoveToEdge();
                return;
            }

            if (inBuilding)
            {
                _groupBuilder.SetBuilding(target);
            }
            else
            {
                _groupBuilder.SetPosition(center);
            }
            
            _groupBuilder.Hide();
            
            // Saved groups look up their draft by name in GroupsConfig; new groups use the draft
            // of the chosen spawn data.
            var group       = _groupBuilder.Build(fromInfo ? _groupsConfig.GetDraftByName(_groupSerializedInfo.GroupDraftName) : data.Draft);
            group.MarkPatrolOrigin();
            group.ConvertIntoSpawnPoint = true;

            if (fromInfo)
            {
                _groupSerializedInfo = null;
            }

            Dispose();
        }

        /// <summary>
        /// Teleports the point to a random spot on the edge of the map bound, reopens conversion
        /// and picks a new target from there.
        /// </summary>
        private void MoveToEdge()
        {
            transform.position = MapEssentials.Map.Bound.RandomOnEdge().ToVector3XZ();
            _convertingToGroup = false;
            Debug.LogWarning("Group Spawn Point moved to edge, because no data fulfill requirements during spawn time");
            RefreshTarget();
        }

        private void CreateGroupFrom(GroupSerializedInfo groupSerializedInfo)
        {
            _groupBuilder.LoadGroup(groupSerializedInfo);
        }

        /// <summary>
        /// Null means no spawn data fits the in-building case right now, and the caller then moves
        /// the point away. Otherwise this sets a random character count between the data's min and
        /// max. A weapon is set only when the data's weapon passes IsWeapon(true).
        /// </summary>
        private GroupSpawnData CreateGroup(bool inBuilding)
        {
            var data = _groupSpawnDataController.GetSpawnData(inBuilding);
            if (data == null)
                return null;

            _groupBuilder.SetCharactersCountToCreate(Random.Range(data.MinCharacters, data.MaxCharacters));
            
            if (data.Weapon.IsWeapon(true))
                _groupBuilder.SetWeapon(data.Weapon);

            return data;
        }


        /// <summary>
        /// Pool reset: clears the pool reference and turns off path following and HQ attack, which
        /// MoveToHq may have set.
        /// </summary>
        public void OnDespawned()
        {
            _pool = null;
            _usePaths = false;
            _attackHq = false;
        }

        /// <summary>
        /// Movement is rolled before the first target is chosen, because FindTarget depends on
        /// CanMove. A later SetGroupInfo call overrides the rolled flag, but the target chosen here
        /// stays until the next time-of-day change.
        /// </summary>
        public void OnSpawned(Vector3 p1, IMemoryPool p2)
        {
            transform.position = p1;
            _pool = p2;
            _convertingToGroup = false;
            DetermineMoveDuringDay();

            FindTarget(p1);
            // This static subscription is removed only in Dispose.
            TimeController.OnTimeOfDayChanged += OnTimeOfDayChange;
        }

        /// <summary>
        /// Requires a prior OnSpawned, because it despawns through the stored pool. OnDisposed
        /// fires after despawning, which lets GroupSpawnPointsController remove the point from its
        /// active list.
        /// </summary>
        public void Dispose()
        {
            TimeController.OnTimeOfDayChanged -= OnTimeOfDayChange;
            _groupSerializedInfo = null;
            _moveDuringDay = false;
            _pool.Despawn(this);
            OnDisposed?.Invoke(this);
        }

        /// <summary>
        /// Every change of time of day retargets the point. The movement roll is repeated only when
        /// day starts, and is skipped for restored points.
        /// </summary>
        private void OnTimeOfDayChange(TimesOfDayContainer.TimeOfDay timeOfDay)
        {
            if (timeOfDay.TimeOfDayType == TimeOfDayType.Day) 
                DetermineMoveDuringDay();
            
            RefreshTarget();
        }

        /// <summary>
        /// Compares the chance times the customised people count multiplier (1 when no
        /// customisation is saved) against Random.value. With a chance of 0.2 and a multiplier of
        /// 2, the product 0.4 wins about 40% of the time.
        /// </summary>
        private void DetermineMoveDuringDay()
        {
            if (_groupSerializedInfo != null)
                return;

            var peopleCountMultiplier = SaveHandler.SaveData.GameCustomizeSerialized == null ? 1 : SaveHandler.SaveData.GameCustomizeSerialized.PeopleCountMultiplier;
            _moveDuringDay = _chanceToMoveDuringDay * peopleCountMultiplier > Random.value;
        }

        /// <summary>
        /// Marks the point as a restored group. The given movement flag is then kept across day
        /// changes, and the saved group is rebuilt on conversion.
        /// </summary>
        public void SetGroupInfo(GroupSerializedInfo groupInfo, bool canMoveDuringDay)
        {
            _groupSerializedInfo = groupInfo;
            _moveDuringDay = canMoveDuringDay;
        }

        /// <summary>
        /// Switches to A* path following toward the headquarters and retargets at once; both flags
        /// stay set until despawn. The HQ entrance is used only while CanMove holds; in the resting
        /// phase FindTarget still looks for buildings.
        /// </summary>
        public void MoveToHq()
        {
            _usePaths = true;
            _attackHq = true;
            RefreshTarget();
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawSphere(transform.position, GetComponent<SphereCollider>().radius);
        }

        /// <summary>
        /// Zenject factory that creates a point at a given position.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Vector3, GroupSpawnPoint>
        {
        }

        /// <summary>
        /// Tuning values for spawn points. Speed and the daytime chance are read at injection; the
        /// distance range is read on each random retarget.
        /// </summary>
        [Serializable]
        public class Settings
        {
            public Mesh     DebugMesh;
            public Material DebugMaterial;

            [Tooltip("Value in kph")]
            public float Speed = 30;

            public float ChanceToMoveDuringDay = 0.2f;
            public float MinDistanceToTarget   = 30;
            public float MaxDistanceToTarget   = 100;
        }
    }
}
