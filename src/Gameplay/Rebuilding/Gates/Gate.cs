/*
 * Gate is a placeable wall segment that characters can enter and defend. The cursor sets
 * PlacedOnWall while the player aims. Place then moves the state machine to Constructing, caches
 * the entrance points, recomputes Segment and has the walls resizer fit the neighbouring walls to
 * the gate. Construction and repair callbacks drive GateAppearances, the door animation controller
 * and the emblems. Once construction is done, Enterable exposes the gate, and incoming hits may
 * land on a character inside. SetDefenseWork links a DefenseWork whose worker and resource events
 * keep the defence module's active flag and worker count in step, and DestroyStructure removes
 * those handlers again.
 */
using System;
using System.Collections.Generic;
using Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.Core.EnterableSystem.EnterExitStrategies;
using Gameplay.GameResources;
using Gameplay.Rebuilding.StateMachine.Signals;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Virtual;
using Gameplay.Units.Workers.WorkSystem.Works;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Random = UnityEngine.Random;
using Gameplay.Rebuilding.StateMachine;

namespace Gameplay.Rebuilding.Gates
{
    public class Gate : PlaceableObject, IWall, IEnterable, IDefensible, IGroupEnemy
    {
        [SerializeField] private GateAppearances _gateAppearances;
        [SerializeField] private GateAnimationController _gateAnimationController;
        [SerializeField] private StructureDefenceModule defenceModule;
        [SerializeField] private GameObject _emblems;

        [SerializeField]
        private Transform[] _entrancesTransforms;

        private const float RequiredDotBetweenGateAndWall = 0.97f;
        private DefenseWork _defenseWork;
        private WallsResizer _wallsResizer;
        public Wall PlacedOnWall;
        private EnterExitStrategy _enterExitStrategy;
        private Vector3[] _entrances;

        public DefenseWork DefenseWork => _defenseWork;
        public Transform DefensibleTransform => transform;
        public override TargetType TargetType => DefenceModule.GetTargetType();
        /// <summary>
        /// The gate only counts as enterable once construction is done; until then SubtractHp sends
        /// every hit to the structure's own health.
        /// </summary>
        public override IEnterable Enterable => IsDone ? this : null;
        protected override Vector3 Extents => BoxCollider.size * 0.5f;
        public override Rect Size => _collider.bounds.ToRect();
        public Segment3 Segment { get; private set; }

        public IWall FirstNeighbour { get; set; }

        public IWall SecondNeighbour { get; set; }
        public bool IsFightInside { get; set; }
        public float FightTime { get; set; }
        public ResourcesContainer ResContainer => ResourcesContainer;
        public StructureDefenceModule DefenceModule => defenceModule;

        /// <summary>
        /// Read straight from EnterableHandler, so SubtractHp sees the current occupants when it
        /// picks a random one to hit.
        /// </summary>
        public IReadOnlyList<ICharacter> CharactersInside => this.EnterableHandler.CharactersInside;

        protected override void Awake()
        {
            base.Awake();
            _wallsResizer = new WallsResizer();
        }

        /// <summary>
        /// Entrance transforms are read once into world positions, so GetEntrances and
        /// GetClosestEntrance report where the gate stood when it was placed, not where it is
        /// later.
        /// </summary>
        private void CacheEntrancePositions()
        {
            _entrances = new Vector3[_entrancesTransforms.Length];

            for (var i = 0; i < _entrancesTransforms.Length; i++)
            {
                var entranceTransform = _entrancesTransforms[i];
                _entrances[i] = entranceTransform.position;
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _wallsResizer.Dispose();
        }

        /// <summary>
        /// While the gate sits on a wall, Segment is recomputed on each gizmo pass, so the editor
        /// shows the gate's current span.
        /// </summary>
        protected override void OnDrawGizmos()
        {
            base.OnDrawGizmos();
            Gizmos.color = Color.red;

            if (PlacedOnWall == null)
                return;

            UpdateSegment();
        }

        /// <summary>
        /// Calling this again adds a second set of handlers, and DestroyStructure removes only one
        /// set. The defence module is synced at once, so it starts with the right worker count.
        /// </summary>
        public void SetDefenseWork(DefenseWork defenseWork)
        {
            _defenseWork = defenseWork;
            _defenseWork.OnWorkersExecutingWorkChange += OnWorkerAddedOrRemoved;
            ResourcesContainer.OnResourceAdded += HandleResourceAdded;
            CurrentWork = _defenseWork;
            SetWorkCountToAttacker();
        }

        private void HandleResourceAdded(ResourcesContainer arg1, ResourceID arg2, float arg3)
        {
            SetWorkCountToAttacker();
        }

        private void OnWorkerAddedOrRemoved(WorkBase towerWork, int count)
        {
            SetWorkCountToAttacker();
        }

        /// <summary>
        /// The module is active only while at least one worker is on the defense work. For example,
        /// 0 workers deactivates it and 2 workers activates it with a count of 2.
        /// </summary>
        private void SetWorkCountToAttacker()
        {
            defenceModule.SetActivateStatus(_defenseWork.WorkersWorking != 0);
            defenceModule.SetCurrentWorkersCount(_defenseWork.WorkersWorking);
        }

        public override void OnCursorReleased(bool placeObject)
        {
            if (placeObject)
            {
                Place();
            }
            else
            {
                DestroyStructure();
            }
        }

        public override void InitializeDeconstructWork(DeconstructWork deconstructWork)
        {
            base.InitializeDeconstructWork(deconstructWork);

            if (_emblems.activeSelf)
            {
                _emblems.SetActive(false);
            }
        }

        /// <summary>
        /// Hits are redirected only when the gate is done, the caller marks the hit as possibly
        /// striking a soldier, someone is inside and the roll succeeds. For example,
        /// SoldierHitProbability 0.3 with Random.value 0.2 hits a random occupant, while a roll of
        /// 0.5 damages the gate.
        /// </summary>
        public override void SubtractHp(float amount, SubtractionHpReason deathReason, bool possibleSoldierTarget = false)
        {
            if (Enterable == null)
            {
                Health.SubtractHp(amount, deathReason);
                return;
            }

            if (possibleSoldierTarget && Draft.SoldierHitProbability > 0
                                      && CharactersInside.Count > 0
                                      && Draft.SoldierHitProbability > Random.value)
            {
                var randomIndex = Random.Range(0, CharactersInside.Count);
                // The occupant is passed false so its own SubtractHp does not try to redirect the
                // damage again.
                CharactersInside[randomIndex].SubtractHp(amount, deathReason, false);
                return;
            }

            Health.SubtractHp(amount, deathReason);
        }

        /// <summary>
        /// The order matters: entrances and Segment must be current before the walls resizer gets
        /// the gate, and the pathfinding graph is refreshed after navigation cutting is turned off.
        /// </summary>
        protected override void Place()
        {
            StateMachine.ChangeTo(StructureStateType.Constructing, false);

            CacheEntrancePositions();
            UpdateSegment();
            _wallsResizer.ResizeWallsToMatchGate(this);
            DisableNavigationCutting();
            // The bounds are re-centred on the transform so the graph update covers the area
            // around the gate's pivot.
            var bounds = _collider.bounds;
            bounds.center = transform.position;
            PathfindingUtils.UpdateGraph(bounds);
            defenceModule.HandleCursorReleased();
            InvokeOnPlaced();
        }

        public override void ShowRuinedView()
        {
            _emblems.SetActive(false);
            _gateAppearances.ShowRuinedView();
        }

        public override void HideRuinedView()
        {
            if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked("emblem"))
            {
                _emblems.SetActive(true);
            }

            _gateAppearances.HideRuinedView();
        }

        public void InitializeEnterExitStrategy(SignalBus signalBus, CoroutineRunner coroutineRunner)
        {
            _enterExitStrategy = new DelayedExitStrategy(this, coroutineRunner);
            EnterableHandler.StartCounting(signalBus);
        }

        /// <summary>
        /// The span is the collider width scaled by the local X scale, laid along transform.right.
        /// For example, size.x 4 and scale 1 give a segment 2 units either side of Position.
        /// </summary>
        public void UpdateSegment()
        {
            var tr = transform;
            var halfLength = BoxCollider.size.x * tr.localScale.x * 0.5f;
            var wallDir = tr.right * halfLength;
            var origin = Position - wallDir;
            var destination = Position + wallDir;
            Segment = new Segment3(origin, destination);
        }

        /// <summary>
        /// Handlers are removed only if a defense work was ever set. A ruined gate keeps its
        /// GameObject, so it can still be shown as ruins and repaired.
        /// </summary>
        public override void DestroyStructure()
        {
            base.DestroyStructure();

            if (_defenseWork != null)
            {
                _defenseWork.OnWorkersExecutingWorkChange -= OnWorkerAddedOrRemoved;
                ResourcesContainer.OnResourceAdded -= HandleResourceAdded;
                _defenseWork.DeleteWork();
            }

            if (StateMachine.CurrentState.StateType != StructureStateType.Ruined)
                Destroy(gameObject);
        }

        /// <summary>
        /// Points are spread along the segment, then the first one is replaced by the centre, so
        /// one attacker always targets the middle.
        /// </summary>
        public override void GetAttackPoints(ref Unity.Mathematics.Random random, int count, List<Vector3> result)
        {
            var gateSegment = Segment;
            SegmentUtilities.PointsOnSegment3(gateSegment.a, gateSegment.b, count, result);
            result[0] = gateSegment.Center;
        }

        /// <summary>
        /// The cross product's Y sign tells which side of the segment 'from' lies on, and the point
        /// is pushed half the collider depth plus 1 unit out to that side. For example, with
        /// Direction +X and 'from' at +Z, Y is -1, so the point moves toward +Z.
        /// </summary>
        public override Vector3 GetAttackPoint(Vector3 from, Vector3 attackPoint)
        {
            var towerToTarget = (Segment.Center - from).normalized;
            var attackDirection = Vector3.Cross(towerToTarget, Segment.Direction);
            var sideDirection = Quaternion.Euler(0, 90, 0) * Segment.Direction;
            var wallHalfWidth = BoxCollider.size.z * 0.5f + 1.0f;

            return attackDirection.y >= 0
                ? attackPoint + sideDirection * wallHalfWidth
                : attackPoint - sideDirection * wallHalfWidth;
        }

        private Segment3 GetAttackSegment(Vector3 attackDirection)
        {
            var attackSide = Vector3.Cross(attackDirection, Segment.Direction);
            var sideDirection = Quaternion.Euler(0, 90, 0) * Segment.Direction;
            var wallHalfWidth = BoxCollider.size.z * 0.5f + 1.0f;

            return attackSide.y >= 0
                ? new Segment3(Segment.a + sideDirection * wallHalfWidth, Segment.b + sideDirection * wallHalfWidth)
                : new Segment3(Segment.a - sideDirection * wallHalfWidth, Segment.b - sideDirection * wallHalfWidth);
        }

        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);
            _gateAppearances.SetConstructionProgress(progress);
        }

        protected internal override void OnConstructionDone(WorkBase workBase)
        {
            base.OnConstructionDone(workBase);
            _gateAnimationController.Enable();

            if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked("emblem"))
            {
                _emblems.SetActive(true);
            }
        }

        /// <summary>
        /// The construction progress drops to 0 during repair, and HandleRepairEnded sets it back
        /// to 1.
        /// </summary>
        public override void HandleRepairStarted()
        {
            _emblems.SetActive(false);
            _gateAppearances.SetConstructionProgress(0);
        }

        public override void HandleRepairEnded()
        {
            if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked("emblem"))
            {
                _emblems.SetActive(true);
            }

            _gateAppearances.SetConstructionProgress(1);
        }

        /// <summary>
        /// The segment is refreshed first because the base check may reach IsBlockingConstruction,
        /// which reads Segment.
        /// </summary>
        public override bool IsInValidPosition(params Collider[] exclude)
        {
            this.UpdateSegment();
            return base.IsInValidPosition(exclude);
        }

        /// <summary>
        /// For walls: an overlap of the two lines blocks placement. A gate whose start point lies
        /// ahead of the wall centre along its own direction does not block. A near-perfect
        /// anti-alignment, with an absolute dot product of at least 0.9999, also does not block.
        /// Every other case falls back to the base rule.
        /// </summary>
        protected override bool IsBlockingConstruction(IMarkableObject markableObject)
        {
            // ReSharper disable all
            if (markableObject is Wall wall)
            {
                var a = Segment;
                var b = wall.Segment;
                Intersect.LineLineIntersectionFactors(a.a.ToVector2XZ(), a.Direction.ToVector2XZ(), b.a.ToVector2XZ(), b.Direction.ToVector2XZ(), out _, out var overlap);

                if (overlap > 0)
                {
                    return true;
                }

                var thisDirToWall = Vector3.Dot(Segment.Direction, (Segment.a - wall.Segment.Center).normalized);

                if (thisDirToWall >= 0)
                {
                    return false;
                }

                if (Mathf.Abs(thisDirToWall) >= 0.9999f)
                {
                    return false;
                }
            }

            return base.IsBlockingConstruction(markableObject);
        }

        /// <summary>
        /// Without a collider the worker's own position is yielded first, and the wall positions
        /// then use a 1-unit offset. Otherwise the offset is half the collider depth plus 0.5; for
        /// example, size.z 2 gives 1.5.
        /// </summary>
        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            var offset = 1.0f;

            if (BoxCollider == null)
            {
                yield return worker.Position;
            }
            else
            {
                offset = BoxCollider.size.z * 0.5f + 0.5f;
            }

            foreach (var workPosition in Wall.GetWorkPositions(this.Segment, worker.Position, worker.GetRandom(),
                         offset))
            {
                yield return workPosition;
            }
        }

        public Vector3[] GetEntrances()
        {
            return _entrances;
        }

        public Vector3 GetClosestEntrance(Vector3 pos)
        {
            return _entrances.GetClosest(pos);
        }

        public Vector3 GetDrivewayEndPosition()
        {
            return _vehicleParkingPoint;
        }

        public void Enter(ICharacter character)
        {
            _enterExitStrategy.Enter(character);
        }

        public void Exit(ICharacter character)
        {
            _enterExitStrategy.Exit(character);
        }

        public override bool IsStockroom()
        {
            return false;
        }

        public bool IsAttacking(IGroup group)
        {
            // This counts only while the module's last attacked group is this same Group and the
            // module reports an attack within its window of 5; any IGroup that is not a Group
            // compares as null.
            return defenceModule.LastAttackedGroup == group as Group && defenceModule.AttackedInLastTime(5.0f);
        }

        [UsedImplicitly]
        public new class Factory : PlaceholderFactory<GameObject, Gate>
        {
        }
    }
}
