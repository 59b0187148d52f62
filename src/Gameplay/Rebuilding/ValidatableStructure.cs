/*
 * Decides whether a structure's footprint is a legal place to build, and marks whatever blocks it.
 * The footprint is the BoxCollider's scaled half-size when the structure has one, otherwise
 * Extents around the transform. IsInValidPosition tests the footprint against colliders on
 * structure layers, the map bound and water under its corners. Each blocking object's Markable is
 * marked invalid by this structure and remembered in a set, so the next check, or destruction,
 * first marks them valid again. After physics initializes, a finished structure destroys
 * gatherable obstacles under it, while an unfinished one only marks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.ObjectOnMap;
using Gameplay.Signals;
using MapEssentials;
using UnityEngine;
using Zenject;
using Utilities;
using Utilities.Extensions;
using Utilities.ValueTypes;
using static Utilities.PathfindingUtils;

namespace Gameplay.Rebuilding
{
    public abstract class ValidatableStructure : PlaceableStructure, IValidateableObject
    {
        /// <summary>
        /// Shared by both overlap queries, so each query overwrites the last one's results.
        /// OverlapBoxNonAlloc fills at most 15 entries, and further hits are not reported.
        /// </summary>
        private readonly Collider[] _overlappingColliders = new Collider[15];
        /// <summary>
        /// Reused for the footprint corners on each check and then handed to NodesCache for the
        /// water test.
        /// </summary>
        protected readonly List<Vector3> CornersBuffer = new List<Vector3>();
        /// <summary>
        /// Objects this structure has marked invalid. A HashSet keeps each object once even if it
        /// is hit on repeated checks.
        /// </summary>
        private readonly HashSet<IMarkableObject> _overlappingMarkableObjects = new HashSet<IMarkableObject>();

        private LayerMask _overlapLayer;
        private ValidatableAppearance _validatableAppearance;
        protected abstract Vector3 Extents { get; }

        public BoxCollider BoxCollider => _collider as BoxCollider;
        public Markable Markable { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            Markable = new Markable(this);
            _validatableAppearance = structureApperance as ValidatableAppearance;
            // A zero mask selects no layers, so the default set of structure layers is filled in.
            if (_overlapLayer == 0)
                _overlapLayer = LayerMask.GetMask("Building", "Tower", "Farmland", "Wall", "Gate");
            SetStartState();
        }

        protected void Start()
        {
            // The icon stays visible only while the current work is the deconstruct work.
            if (structureIcon && CurrentWork != DeconstructWork)
                structureIcon.SetActive(false);
        }

        [Inject]
        private void Inject(SignalBus signalBus)
        {
            // Obstacle handling waits for this signal so that the overlap queries run against an
            // initialized physics scene.
            signalBus.Subscribe<PhysicInitializedSignal>(OnPhysicInitialized);
        }

        private void OnPhysicInitialized()
        {
            // Finished structures clear obstacles beneath them. Unfinished ones only mark the
            // blocking ones.
            if (IsDone)
            {
                RemoveOverlappingObstacles();
                return;
            }
            UpdateOverlappedNoBlockingObstacles();
        }

        /// <summary>
        /// Editor drawing: magenta is the footprint used by the checks, and red shows the colliders
        /// overlapping Extents on the overlap layers.
        /// </summary>
        protected virtual void OnDrawGizmos()
        {
            var hasCollider = _collider != null;
            var t = transform;
            
            Gizmos.color = Color.magenta;
            GizmosE.DrawBox(GetBoundingBox());

            Gizmos.color = Color.red;
            var overlappedColliders = Physics.OverlapBox(hasCollider ? _collider.bounds.center : t.position, Extents, 
                t.rotation, _overlapLayer, QueryTriggerInteraction.Ignore);
       
            foreach (var col in overlappedColliders)
            {
                // Drawing of the remaining colliders stops at the first null entry.
                if (col == null)
                    return;
                
                if (col is MeshCollider meshCollider)
                {
                    Gizmos.DrawWireMesh(meshCollider.sharedMesh, meshCollider.transform.position);
                    continue;
                }

                if (col is BoxCollider boxCollider)
                {
                    GizmosE.DrawBox(boxCollider.bounds.center, 
                        Vector3.Scale(boxCollider.size / 2, boxCollider.transform.localScale),
                        boxCollider.transform.rotation);
                }
            }
        }

        /// <summary>
        /// Overlap runs first because it also refreshes marks on blocking objects, even when the
        /// later bound or water test would fail. After that, the first failing test returns false.
        /// Colliders in exclude are ignored for blocking.
        /// </summary>
        public virtual bool IsInValidPosition(params Collider[] exclude)
        {
            BoundingBox box = GetBoundingBox();
            
            if(IsOverlappingAnyObject(exclude))
                return false;

            if (!IsInMapBound(box))
                return false;

            box.GetCorners(CornersBuffer);

            using var nodesCache = new NodesCache(CornersBuffer);

            if (IsOnWater(nodesCache))
                return false;

            return true;
        }

        /// <summary>
        /// Runs the same water and map-bound tests without touching any object's marks.
        /// </summary>
        public bool IsInValidPositionOnMap()
        {
            var box = GetBoundingBox();
            box.GetCorners(CornersBuffer);

            using var nodesCache = new NodesCache(CornersBuffer);

            if (IsOnWater(nodesCache)) 
                return false;

            return IsInMapBound(box);
        }

        /// <summary>
        /// The structure counts as on water when at least three cached nodes are water. Otherwise
        /// it counts as on water only when nodes 0 and 1 are both water, or nodes 2 and 3 are. For
        /// example, water at 0 and 2 gives false, and water at 0 and 1 gives true. The cache must
        /// hold at least four nodes.
        /// </summary>
        protected virtual bool IsOnWater(NodesCache nodesCache)
        {
            var waterNodeCount = 0;
            foreach (var nodeInfo in nodesCache.NodesInfo)
            {
                if (PathfindingUtils.IsWaterNode(nodeInfo.node))
                    waterNodeCount++;
            }

            if (waterNodeCount >= 3)
                return true;

            var nodInfo1 = nodesCache.NodesInfo[0].node;
            var nodInfo2 = nodesCache.NodesInfo[1].node;
            var nodInfo3 = nodesCache.NodesInfo[2].node;
            var nodInfo4 = nodesCache.NodesInfo[3].node;

            var firstCondition = PathfindingUtils.IsWaterNode(nodInfo1) && PathfindingUtils.IsWaterNode(nodInfo2);
            var secondCondition = PathfindingUtils.IsWaterNode(nodInfo3) && PathfindingUtils.IsWaterNode(nodInfo4);

            return firstCondition || secondCondition;
        }

        /// <summary>
        /// Centers on the collider's bounds when there is one, otherwise on the transform, and
        /// always uses Extents with the transform rotation. The returned buffer is only meaningful
        /// up to overlappedObjectsCount.
        /// </summary>
        public virtual Collider[] GetOverlappedCollider(out int overlappedObjectsCount, LayerMask layerMask)
        {
            var t = transform;
            var hasCollider = _collider != null;

            overlappedObjectsCount = Physics.OverlapBoxNonAlloc(hasCollider ? _collider.bounds.center : t.position, 
                Extents, _overlappingColliders, t.rotation, layerMask, QueryTriggerInteraction.Ignore);

            return _overlappingColliders;
        }

        public Collider[] GetOverlappedCollider(out int overlappedObjectsCount) =>
            GetOverlappedCollider(out overlappedObjectsCount, _overlapLayer);

        /// <summary>
        /// Same box as GetOverlappedCollider, queried against the Obstacle and Vehicles layers,
        /// writing into the same shared buffer.
        /// </summary>
        public Collider[] GetOverlappedObstacles(out int overlappedObstaclesCount)
        {
            var t = transform;
            var hasCollider = _collider != null;
            overlappedObstaclesCount = Physics.OverlapBoxNonAlloc(
                hasCollider ? _collider.bounds.center : t.position, Extents, 
                _overlappingColliders, t.rotation, LayerMask.GetMask("Obstacle", "Vehicles"),
                QueryTriggerInteraction.Ignore);
            return _overlappingColliders;
        }


        /// <summary>
        /// Awake's `as` cast leaves the appearance null when structureApperance is not a
        /// ValidatableAppearance, so this method needs one.
        /// </summary>
        public void SetVisuallyValidState(bool valid)
        {
            if (valid)
                _validatableAppearance.MarkValid();
            else
                _validatableAppearance.MarkInvalid();
        }

        /// <summary>
        /// For a BoxCollider, the half-size is size/2 scaled by local scale: size (4,2,6) with
        /// scale (1,1,2) gives (2,1,6). Any other collider type, or no collider, falls back to the
        /// transform position with Extents.
        /// </summary>
        protected BoundingBox GetBoundingBox()
        {
            var hasCollider = _collider != null;
            var t = transform;

            if (hasCollider)
            {
                if (_collider is BoxCollider collider)
                    return new BoundingBox(collider.bounds.center, Vector3.Scale(collider.size / 2, collider.transform.localScale), t.rotation);
            }

            return new BoundingBox(t.position, Extents, t.rotation);
        }

        /// <summary>
        /// Flattens the box to a rect and passes only when Map.Bound.Contains accepts it.
        /// </summary>
        protected bool IsInMapBound(BoundingBox boundingBox)
        {
            var rect = boundingBox.AsRect();
            return Map.Bound.Contains(ref rect);
        }

        /// <summary>
        /// Clears the previous marks first, so objects that no longer overlap return to valid. Then
        /// it marks each non-excluded hit that TryMarkingInvalid accepts. Obstacles and vehicles
        /// are marked afterwards but do not change the result.
        /// </summary>
        private bool IsOverlappingAnyObject(params Collider[] exclude)
        {
            var hasOverlapping = false;

            UnmarkOverlappingObjects();
            
            var overlappedColliders = GetOverlappedCollider(out var overlappedObjectsCount);
            for (var i = 0; i < overlappedObjectsCount; i++)
            {
                if(!exclude.Contains(overlappedColliders[i]))
                    if (TryMarkingInvalid(overlappedColliders[i]))
                        hasOverlapping = true;
            }

            UpdateOverlappedNoBlockingObstacles();

            return hasOverlapping;
        }

        public void UpdateOverlappedNoBlockingObstacles()
        {
            var overlappedObstacles = GetOverlappedObstacles(out var overlappedObstaclesCount);
            for (var i = 0; i < overlappedObstaclesCount; i++)
                TryMarkingInvalid(overlappedObstacles[i]);
        }

        /// <summary>
        /// For each hit carrying a GatherableObject, removes its work from any area work along with
        /// that work's workers, requests regrowth if it is a tree, then destroys its GameObject.
        /// Hits without that component are left alone.
        /// </summary>
        public void RemoveOverlappingObstacles()
        {
            var overlappedObstacles = GetOverlappedObstacles(out var overlappedObstaclesCount);
            for (var i = 0; i < overlappedObstaclesCount; i++)
            {
                if (!overlappedObstacles[i].TryGetComponent(out GatherableObject gatherableObject))
                    continue;

                if (gatherableObject.IsInAreaWork)
                {
                    gatherableObject.AreaWork.TryRemoveWork(gatherableObject.GetWork());
                    gatherableObject.GetWork().RemoveAllWorkers();
                }

                if (overlappedObstacles[i].TryGetComponent(out Gameplay.ObjectOnMap.Tree tree)) 
                    SignalBus.Fire(new RequestTreeRegrowSignal(tree));
                Destroy(overlappedObstacles[i].gameObject);
            }
        }

        /// <summary>
        /// Skips this structure's own collider, anything without IMarkableObject, and objects
        /// IsBlockingConstruction lets pass. Accepted objects are remembered so they can be
        /// unmarked later.
        /// </summary>
        private bool TryMarkingInvalid(Collider c)
        {
            if (c == _collider)
                return false;

            if (!c.TryGetComponent(out IMarkableObject markableObject))
                return false;

            if (!IsBlockingConstruction(markableObject))
                return false;

            _overlappingMarkableObjects.Add(markableObject);
            markableObject.Markable.MarkInvalid(this);
            return true;
        }

        /// <summary>
        /// Default rule: every markable object blocks. Subclasses override this to let some
        /// through.
        /// </summary>
        protected virtual bool IsBlockingConstruction(IMarkableObject markableObject)
        {
            return true;
        }

        private void UnmarkOverlappingObjects()
        {
            foreach (var gameObject in _overlappingMarkableObjects)
            {
                // Entries for which IsNull is true are not marked valid, but the Clear below still
                // drops them.
                if(!gameObject.IsNull())
                    gameObject.Markable.MarkValid(this);
            }
            _overlappingMarkableObjects.Clear();
        }

        protected override void OnDestroyExplicitly()
        {
            base.OnDestroyExplicitly();
            // Marks remaining blockers valid so they don't stay invalid after this structure is
            // destroyed.
            UnmarkOverlappingObjects();
        }
    }
}
