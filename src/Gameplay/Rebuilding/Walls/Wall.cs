/*
 * A wall piece laid along its local X axis. It keeps a Segment3 that runs from its pivot toward
 * -right for SizeX, and that segment drives attack points, worker positions and the overlap rules
 * against other walls; build and repair costs scale with the piece's X scale. StartBuilding moves
 * a placed piece into the Constructing state and requests workers. Progress then feeds the
 * appearance's grow value, and completion fires a one-shot callback. The static helpers snap a
 * point to the nearest wall or gate endpoint, or to a building hit by raycasts, and return a
 * SnapInfo naming the structure snapped to. Segment is set only by UpdateSegment and Resize, so
 * one of them must run after the transform changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using EventsSystem.EventMethods.Attributes;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Player.Workers.WorkSystem.Signals;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using Data.Resorces;
using Unity.Mathematics;

namespace Gameplay.Rebuilding.Walls
{
    public class Wall : ValidatableStructure, IWall, ISearchableObject
    {
        /// <summary>
        /// Result of a snap query: the position to use and the structure it attached to, or null
        /// when the input position was kept.
        /// </summary>
        public readonly struct SnapInfo
        {
            public readonly Vector3 SnapPosition;
            [CanBeNull] public readonly Structure SnapStructure;

            public SnapInfo(Vector3 snapPosition, Structure snapStructure)
            {
                SnapPosition = snapPosition;
                SnapStructure = snapStructure;
            }
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<GameObject, Vector3, Quaternion, Wall>
        {
        }

        public override IEnterable Enterable => null;
        /// <summary>
        /// World length of the piece: collider width times X scale, e.g. width 2 at scale 1.5 gives
        /// 3.
        /// </summary>
        public float SizeX => BoxCollider.size.x * transform.localScale.x;
        private const int ColliderBufferSize = 20;
        
        public override TargetType TargetType
        {
            get
            {
                // Enemies see the wall as a passive building target only while it has a health
                // component with HP above zero; otherwise it is not targetable.
                if (Health != null && Health.Hp > 0) return TargetType.BuildingPassive;
                return TargetType.None;
            }
        }
        [EventMethod("HasId")]
        public bool HasId(string id)
        {
            return Draft.Id == id;
        }

        public string Type => Draft.Id;

        /// <summary>
        /// Half-size of the box collider in world units, scaled by the transform; used for the wall
        /// overlap box in GetOverlappedCollider.
        /// </summary>
        protected override Vector3 Extents =>
            Vector3.Scale(((BoxCollider)Collider).size * 0.5f, transform.localScale);

        protected WallAppearance _wallAppearance;
        [Inject] private SignalBus _signalBus;
        [Inject] private WallConfig _wallConfig;
        /// <summary>
        /// One-shot completion callback set by StartBuilding and cleared after it fires in
        /// OnWallBuilt.
        /// </summary>
        private Action<Wall> _onBuilt;
        /// <summary>
        /// Shared result buffer for GetOverlappedCollider; the returned array is this same buffer,
        /// so callers must read it before the next call.
        /// </summary>
        private readonly Collider[] _overlappingObjectsBuffer = new Collider[ColliderBufferSize];
        
        
        public event Action<Wall> OnPlaced;
        public Segment3 Segment { get; private set; }

        public IWall FirstNeighbour { get; set; }

        public IWall SecondNeighbour { get; set; }

        protected override void Awake()
        {
            base.Awake();
            _wallAppearance = structureApperance as WallAppearance;
        }
        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Segment.DrawSegment3();
            Gizmos.DrawCube(Segment.a, Vector3.one);
            Gizmos.DrawCube(Segment.b, Vector3.one);
            Segment.Center.DrawWireCircleXZ(Segment.Length * 0.5f);
        }

        /// <summary>
        /// Sets up the draft and segment, activates the build workplace, switches to Constructing
        /// and fires an AssignWorkersSignal; built is invoked once when construction completes.
        /// </summary>
        public void StartBuilding(PlaceableObjectDraft draft, Action<Wall> built = null)
        {
            Initialize(draft);
            UpdateSegment();
            BuildWork?.ActivateWorkplace();
            _onBuilt = built;
            // Starts the appearance at grow 0 so SetConstructionProgress can raise it.
            _wallAppearance.EnableBuildAppearance();
            StateMachine.ChangeTo(StructureStateType.Constructing);
            _signalBus.Fire(new AssignWorkersSignal(BuildStructureWork, CountMaxWorkersFromDraft()));
            OnPlaced?.Invoke(this);
        }

        public void UpdateSegment()
        {
            // The segment runs from the pivot back along -right; e.g. pivot (0,0,0), right +X and
            // SizeX 4 give a=(0,0,0), b=(-4,0,0).
            var d = transform.right * SizeX;
            var a = Position;
            var b = Position - d;
            Segment = new Segment3(a, b);
        }

        public void Resize(Segment3 newSegment)
        {
            var t = transform;
            var localScale = t.localScale;
            // The new scale works out to newLength divided by collider width: with width 2, scale
            // 1.5 (SizeX 3) and length 6, the scale becomes 3.
            localScale.x = newSegment.Length * localScale.x / SizeX;
            t.localScale = localScale;
            t.position = newSegment.a;
            Segment = newSegment;
            // The icon is a child, so its X scale is inverted to cancel the stretch and keep it at
            // normal size.
            StructureIcon.SetLocalScale(new Vector3(1f / localScale.x, StructureIcon.transform.localScale.y, StructureIcon.transform.localScale.z));
        }

        public override void DestroyStructure()
        {
            base.DestroyStructure();
            // A wall that went into the Ruined state stays as a ruin; in any other state the
            // object is removed.
            if (StateMachine.CurrentState.StateType != StructureStateType.Ruined) Destroy(gameObject);
        }

        public void DestroyImmediately() => Destroy(gameObject);

        public override void GetAttackPoints(ref Unity.Mathematics.Random random, int count, List<Vector3> result)
        {
            var segment = Segment;
            // Spreads count points along the segment, then replaces the first with a random point
            // between 40% and 60% of the wall's length.
            SegmentUtilities.PointsOnSegment3(segment.a, segment.b, count, result);
            result[0] = Segment.GetPoint(random.NextFloat(0.4f, 0.6f));
        }

        public void GetAttackPoints(Vector3 direction, int count, List<Vector3> result)
        {
            // Points are laid on a line parallel to the wall, on the side chosen by the attack
            // direction.
            var segment = GetAttackSegment(direction);
            SegmentUtilities.PointsOnSegment3(segment.a, segment.b, count, result);
        }

        private Segment3 GetAttackSegment(Vector3 attackDirection)
        {
            // The sign of the cross product's Y tells which side of the wall the direction points
            // to; n is the wall direction turned 90° about Y, and the line is pushed half the
            // collider depth plus one unit off that face.
            var cross = Vector3.Cross(attackDirection, Segment.Direction);
            var n = Quaternion.Euler(0, 90, 0) * Segment.Direction;
            var offset = BoxCollider.size.z * 0.5f + 1;
            return cross.y < 0 ? new Segment3(Segment.a - n * offset, Segment.b - n * offset) :
                new Segment3(Segment.a + n * offset, Segment.b + n * offset);
        }

        protected internal override void SetConstructionProgress(float progress)
        {
            base.SetConstructionProgress(progress);
            // Mirrors construction progress into the grow shader value.
            _wallAppearance.SetBuildProgress(progress);
        }

        protected internal override void OnConstructionDone(WorkBase workBase)
        {
            base.OnConstructionDone(workBase);
            // Completion sets the view to full and fires the one-shot build callback.
            OnWallBuilt();
        }
        
        public override void HandleRepairStarted()
        {
            // Repair shows the wall at grow 0 until HandleRepairEnded sets it back to 1.
            _wallAppearance.SetBuildProgress(0);
        }

        public override void HandleRepairEnded()
        {
            _wallAppearance.SetBuildProgress(1);
        }

        /// <summary>
        /// Empty override, so the base placement step does nothing for walls.
        /// </summary>
        protected override void Place()
        {
        }

        public override void ShowRuinedView()
        {
            _wallAppearance.ShowRuinedView();
        }

        public override void HideRuinedView()
        {
            _wallAppearance.HideRuinedView();
        }

        public void MakeRuinSilently()
        {
            StateMachine.ChangeTo(StructureStateType.Ruined, silently: true);
        }

        private void Destroy() => StartCoroutine(DestroyCoroutine());
        
        private IEnumerator DestroyCoroutine()
        {
            _wallAppearance.ParticlePlay();
            yield return new WaitForSeconds(1);
            Destroy(gameObject);
        }
        
        private void OnWallBuilt()
        {
            _wallAppearance.SetBuildProgress(1f);
            _onBuilt?.Invoke(this);
            // Cleared so the callback cannot fire twice.
            _onBuilt = null;
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            // Default offset used when the collider is unavailable; with a collider, workers stand
            // half the wall depth plus 0.5 off each face.
            var offset = 1f;
            // если BoxCollider отключен, то его не получить.
            if (BoxCollider == null)
            {
                // Without a collider the worker's own position is offered first.
                yield return worker.Position;
            }
            else
            {
                offset = BoxCollider.size.z * 0.5f + 0.5f;
            }

            foreach (var point in GetWorkPositions(Segment, worker.Position, worker.GetRandom(), offset))
            {
                yield return point;
            }
        }

        public static IEnumerable<Vector3> GetWorkPositions(Segment3 segment, Vector3 from, Unity.Mathematics.Random random, float offset)
        {
            // Picks a random point between 20% and 80% of the wall, then a point offset to each
            // side of it; the side nearer to from is yielded first.
            var position = segment.GetPoint(random.NextFloat(0.2f, 0.8f));
            var n = Quaternion.Euler(0, 90, 0) * segment.Direction;
            var sideA = position + n * offset;
            var sideB = position - n * offset;
            if (Vector3.Distance(sideA, from) < Vector3.Distance(sideB, from))
            {
                yield return sideA;
                yield return sideB;
            }
            else
            {
                yield return sideB;
                yield return sideA;
            }
        }
        
        protected override Dictionary<global::Gameplay.GameResources.ResourceID, int> GetBuildCost()
        {
            // Reuses the BuildCost dictionary, cleared on each call, so the returned object is
            // shared between calls.
            BuildCost.Clear();
            if(Draft == null)
            {
                // Without a draft the cost falls back to 30 wood.
                BuildCost.Add(global::Gameplay.GameResources.ResourceID.res_wood, 30);
                return BuildCost;
            }
            
            foreach (var (resourceData, count) in Draft.ConstructionCosts)
            {
                if (count <= 0f) continue;
        
                // Costs scale with the piece's X scale and round up, at least 1: cost 10 at scale
                // 0.35 gives ceil(3.5)=4, and a sliver at scale 0.02 still costs 1.
                var curCount = Mathf.CeilToInt(transform.localScale.x * count);
                curCount = Mathf.Max(curCount, 1);
                BuildCost.Add(resourceData.ResourceType, curCount);
            }
            return BuildCost;
        }

        protected override Dictionary<global::Gameplay.GameResources.ResourceID, int> GetRepairCost()
        {
            RepairCost.Clear();
            if(Draft == null)
            {
                RepairCost.Add(global::Gameplay.GameResources.ResourceID.res_wood, Mathf.RoundToInt(30 * Health.GetHealthAmount01()));
                return RepairCost;
            }
            
            foreach (var (resourceData, count) in Draft.ConstructionCosts)
            {
                if (count <= 0f) continue;
        
                // Repair pays for the missing share of health: scale 1, health amount 0.75 and
                // cost 10 give ceil(2.5)=3, never less than 1 per resource.
                var curCount = Mathf.CeilToInt(transform.localScale.x * (1f - Health.GetHealthAmount01()) * count);
                curCount = Mathf.Max(curCount, 1);
                RepairCost.Add(resourceData.ResourceType, curCount);
            }
            return RepairCost;
        }
        
        /// <summary>
        /// Walls in the Building layer are found with a box whose Z extent is set to 3.5 and
        /// written first into the shared buffer; other objects from the base query, with Building
        /// masked out, are copied after them.
        /// </summary>
        public override Collider[] GetOverlappedCollider(out int overlappedObjectsCount, LayerMask layerMask)
        {
            var t = transform;

            //Получаем стены
            var wallsOverlappedCount = Physics.OverlapBoxNonAlloc(
                _collider != null ? _collider.bounds.center : t.position,
                Extents.SetZ(3.5f),
                _overlappingObjectsBuffer,
                t.rotation,
                LayerMask.GetMask("Building"),
                QueryTriggerInteraction.Collide
                );
            // base вызывает событье только у не пересекшихся со стенами объектов из-за устанвоки в mask значения Building
            var otherOverlappedObjects = base.GetOverlappedCollider(out overlappedObjectsCount, layerMask & ~LayerMask.GetMask("Building"));

            // Старт записи обнаруженных объектов с позиции последней записанной стены
            overlappedObjectsCount += wallsOverlappedCount;
            // The copy is capped at the buffer size of 20.
            for (int i = wallsOverlappedCount; i < Mathf.Min(overlappedObjectsCount, ColliderBufferSize); i++)
            {
                _overlappingObjectsBuffer[i] = otherOverlappedObjects[i - wallsOverlappedCount];
            }
   
            return _overlappingObjectsBuffer;
        }

        protected override bool IsBlockingConstruction([CanBeNull] IMarkableObject markableObject)
        {
            // Оставил базовое условие блокировки для чего-то нового. Переопределил только для стен
            if (markableObject is IWall wall)
            {
                // Both segments are refreshed so the distance checks use current transforms.
                wall.UpdateSegment();
                UpdateSegment();
                var aPoint = Distance.PointSegment(Segment.a, wall.Segment);
                var bPoint = Distance.PointSegment(Segment.b, wall.Segment);
                // When neither endpoint lies on the other wall (within 0.01 and 0.1), the pieces
                // overlap without sharing a joint, and that blocks placement.
                if (aPoint >= 0.01f && bPoint >= 0.1f)
                    return true;

                // Pieces that do touch are then judged by the dot of their directions:
                // near-parallel (|dot| above 0.9999) or near-perpendicular (below 0.001) does not
                // block.
                var dot = Vector3.Dot(Segment.Direction, wall.Segment.Direction);
                if (Mathf.Abs(dot) > 0.9999f || Mathf.Abs(dot) < 0.001f)
                    return false; // Параллельные тоже не строим
                if (dot >= -_wallConfig.maxAngel)  
                    return false;
                if (-dot >= -_wallConfig.maxAngel)  // Строим если не острый угол между краями призмы. в плане
                    return false;
            }

            return base.IsBlockingConstruction(markableObject);
        }

        /// <summary>
        /// Clears result and fills it with the Wall components on colliders in the Wall layer
        /// inside the box; colliders without one are skipped.
        /// </summary>
        public static void GetWallsInRange(Vector3 position, Vector3 halfExtents, Quaternion rotation, List<Wall> result)
        {
            result.Clear();
            var colliders = Physics.OverlapBox(position, halfExtents, rotation, LayerMask.GetMask("Wall"));
            foreach (var col in colliders)
            {
                var wall = col.GetComponent<Wall>();
                if (wall != null) result.Add(wall);
            }
        }

        /// <param name="offset">Отступ от объекта по нормали</param>
        public static Vector3 SnapStartPositionToBuildings(Vector3 origin, float range, float offset, out Structure structure)
        {
            // Rays start one unit up, with i from 0 to 8 giving angles 0, 45 … 360, each direction
            // tilted upward by its Y component of 1; the nearest hit within range wins.
            origin = origin.SetY(1f);
            var position = origin;
            var minDistance = float.PositiveInfinity;
            var hitCount = 8;
            structure = null;
            for (int i = 0; i <= hitCount; i++)
            {
                var angles = Mathf.Lerp(0f, 360f, i / (float)hitCount); //cast rays in 8 directions
                var dir = new Vector3(Mathf.Sin(angles * Mathf.PI / 180f), 1f, Mathf.Cos(angles * Mathf.PI / 180f));
                if (Physics.Raycast(origin, dir, out var hit, range, LayerMask.GetMask("Building"))
                    && hit.distance < minDistance)
                {
                    minDistance = hit.distance;
                    structure = hit.collider.gameObject.GetComponent<Structure>();
                    // The snapped point is pushed off the hit surface by offset along its normal;
                    // with no hit the origin is returned with structure null.
                    position = hit.point + hit.normal * offset;
                }
            }

            // The result is flattened to Y 0.
            return position.SetY(0f);
        }

        /// <param name="offset">Отступ от объекта по нормали</param>
        public static bool SnapEndPositionToBuildings(Vector3 origin, Vector3 direction, float range, float offset, out Vector3 result, out Structure structure)
        {
            result = Vector3.zero;
            structure = null;
            var ray = new Ray(origin, direction);
            if (Physics.Raycast(ray, out var hit, range, LayerMask.GetMask("Building")))
            {
                // Pulls the hit point back toward origin by offset and accepts it only while it
                // stays within range of origin; e.g. a hit at 10 with offset 1 and range 12 gives
                // a point 9 away.
                result = hit.point - direction * offset;
                if ((result - origin).magnitude <= range)
                {
                    structure = hit.collider.gameObject.GetComponent<Structure>();
                    return true;
                }
            }

            return false;
        }

        public static SnapInfo SnapPositionToWalls(Vector3 position, float range, List<IWall> ignoreWalls)
        {
            // Box half-size is range on every axis, over the Wall and Gate layers; allocates a new
            // array each call.
            var colliders = Physics.OverlapBox(position, Vector3.one * range, Quaternion.identity,
                LayerMask.GetMask("Wall", "Gate"));

            return SnapPositionToWalls(position, range, colliders, colliders.Length, ignoreWalls);
        }

        public static SnapInfo SnapPositionToWallsNonAlloc(Vector3 position, float range, Collider[] buffer,
            IList ignoreWalls = null)
        {
            // Same query into a caller-owned buffer; hits beyond its length are dropped.
            int collidersCount = Physics.OverlapBoxNonAlloc(position, Vector3.one * range, buffer,
                Quaternion.identity, LayerMask.GetMask("Wall", "Gate"));

            return SnapPositionToWalls(position, range, buffer, collidersCount, ignoreWalls);
        }

        private static SnapInfo SnapPositionToWalls(Vector3 position, float range, Collider[] colliders,
            int collidersCount, IList ignoreWalls)
        {
            // Starts as the unchanged position with no structure, which is returned when nothing
            // is within range.
            var snapInfo = new SnapInfo(position, null);

            if (collidersCount <= 0)
            {
                return snapInfo;
            }

            var ignoreWallsIsNotNull = ignoreWalls != null;
            var distance = float.MaxValue;

            for (int i = 0; i < collidersCount; i++)
            {
                // Colliders in these layers are expected to carry an IWall component.
                var wall = colliders[i].GetComponent<IWall>();
                var structure = wall as Structure;

                // Проверка на стены, которые не должны учитываться в привязке к ним.
                if (ignoreWallsIsNotNull)
                {
                    // Only Wall instances are checked against the ignore list; other IWall types
                    // are always considered.
                    var wallStructure = wall as Wall;
                    if (wallStructure != null && ignoreWalls.Contains(wallStructure)) continue;
                }

                var firstCorner = position - wall.Segment.a;
                var firstCornerSqrMag = firstCorner.sqrMagnitude;
                var secondCorner = position - wall.Segment.b;
                var secondCornerSqrMag = secondCorner.sqrMagnitude;

                // Both endpoints are compared by squared distance, keeping the closest within
                // range overall; e.g. with range 2 and endpoints 1.5 and 3 away, the first wins,
                // since 2.25 < 4 and 9 is not.
                if (firstCornerSqrMag < distance && firstCornerSqrMag < range * range)
                {
                    snapInfo = new SnapInfo(wall.Segment.a, structure);
                    distance = firstCornerSqrMag;
                }

                if (secondCornerSqrMag < distance && secondCornerSqrMag < range * range)
                {
                    snapInfo = new SnapInfo(wall.Segment.b, structure);
                    distance = secondCornerSqrMag;
                }
            }

            return snapInfo;
        }
    }
}
