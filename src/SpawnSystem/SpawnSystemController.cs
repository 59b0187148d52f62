/*
 * Turns a SpawnSettings rule into one spawn position on the generated map. Map generation caches
 * road graph nodes and in-bound interactable buildings, and the HQ-loaded signal samples points
 * along the map bounds. GetMarkerPosition gathers exact candidates and, unless distance is
 * switched off, reference candidates through GetPositions. It keeps each reference-candidate pair
 * within the distance range and passes the survivors to GetMarkerPositionResult for a closest,
 * angle-matched or random pick. The working lists are reused fields, so each call overwrites the
 * previous call's lists. Building events prune the building caches, and Dispose detaches what the
 * constructor subscribed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Controllers;
using EventsSystem;
using Gameplay.Buildings;
using Gameplay.ObjectsSearching;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Vehicles;
using GameInput;
using JetBrains.Annotations;
using MapEssentials;
using MapOperator.Runtime.Navigation;
using MapOperator.Runtime.Utils.Extensions;
using MapOperator.Runtime.Utils.Geometry;
using Pathfinding;
using Pathfinding.Util;
using UnityEngine;
using Utilities;
using Utilities.Extensions;
using Zenject;
using CustomBuildings = Gameplay.Rebuilding.CustomBuildings;
using Towers = Gameplay.Rebuilding.Towers;
using Walls = Gameplay.Rebuilding.Walls;

namespace SpawnSystem
{
    public partial class SpawnSystemController : IDisposable
    {
        /// <summary>
        /// Keyed by building ID. An entry leaves when a squad enters the building or the building
        /// is destroyed. It shares its MarkerPositionResult instances with _allBuildingsPos.
        /// </summary>
        private readonly Dictionary<long, MarkerPositionResult> _abandonedBuildingsPos =
            new Dictionary<long, MarkerPositionResult>();

        /// <summary>
        /// Same buildings as above, but an entry leaves only on destruction, so a building that a
        /// squad has entered stays here.
        /// </summary>
        private readonly Dictionary<long, MarkerPositionResult> _allBuildingsPos =
            new Dictionary<long, MarkerPositionResult>();

        /// <summary>
        /// Filled on HqLoaded and holds at least one entry after that; GetSpawnPointOnMapEdge and
        /// GetClosestPoint depend on this.
        /// </summary>
        private readonly List<MarkerPositionResult> _edgeOfMapPositions = new List<MarkerPositionResult>();

        private readonly MapEssentials.Map _map;

        /// <summary>
        /// Scratch list of distance-filtered pairs built by GetMarkerPosition; emptied at the start
        /// of each measured lookup.
        /// </summary>
        private readonly List<MarkerPositionResult> _markerResults = new List<MarkerPositionResult>();

        /// <summary>
        /// This list and the next are refilled by GetPositions on every lookup.
        /// </summary>
        private List<MarkerPositionResult> _matchingExactPositions = new List<MarkerPositionResult>();

        private List<MarkerPositionResult> _referencePositions = new List<MarkerPositionResult>();

        [Inject] private BuildingsController _buildingsController;

        [Inject] private ExpeditionTileSeeker _expeditionTileSeeker;

        [Inject] private GroupsController _groupsController;

        [Inject] private MarkersController _markersController;

        [Inject] private ObjectsFinder _objectsFinder;

        /// <summary>
        /// Points at the list that GetPositions is filling in the Object case, so that the
        /// ObjectsFinder callback can add to it.
        /// </summary>
        private List<MarkerPositionResult> _positionResultsReference;

        /// <summary>
        /// Stays null until OnMapGenerated runs, so Street lookups need the map to be generated
        /// first.
        /// </summary>
        private List<GraphNode> _roadGraphNodes;

        private readonly SignalBus _signalBus;

        private List<ISearchableObject> _searchableObjectsBuffer;

        [Inject] private SquadsController _squadsController;

        [Inject] private VehiclesController _vehiclesController;

        public IReadOnlyCollection<MarkerPositionResult> AbandonedBuildings => _abandonedBuildingsPos.Values;

        /// <summary>
        /// The Building events are static and hold these handlers beyond this instance's life, so
        /// Dispose has to run to detach them. The destroy event feeds two handlers, so the building
        /// leaves both caches.
        /// </summary>
        [Inject]
        public SpawnSystemController(MapEssentials.Map map,
            SignalBus signalBus)
        {
            _map = map;
            _signalBus = signalBus;

            _map.OnGenerated += OnMapGenerated;
            signalBus.Subscribe<Gameplay.Signals.HqLoadedSignal>(HqLoaded);
            Building.OnSquadEnterAbandonedBuilding += DeleteAbandonedBuilding;
            Building.OnDestroyAction += DeleteAbandonedBuilding;
            Building.OnDestroyAction += DeleteBuilding;
        }

        public void Dispose()
        {
            _map.OnGenerated -= OnMapGenerated;
            _signalBus.Unsubscribe<Gameplay.Signals.HqLoadedSignal>(HqLoaded);
            Building.OnSquadEnterAbandonedBuilding -= DeleteAbandonedBuilding;
            Building.OnDestroyAction -= DeleteAbandonedBuilding;
            Building.OnDestroyAction -= DeleteBuilding;
        }

        private void HqLoaded()
        {
            InitEdgeOfMapPositions();
        }

        /// <summary>
        /// Roads and buildings are read only here, so buildings that appear later never join the
        /// caches.
        /// </summary>
        private void OnMapGenerated(MapEssentials.Map obj)
        {
            AddRoadGraphNodes();
            InitAvailableBuildings();
        }

        /// <summary>
        /// Keeps the nodes of the road graphs, where street spawn points are picked.
        /// </summary>
        private void AddRoadGraphNodes()
        {
            _roadGraphNodes = new List<GraphNode>();
            // Walks every graph of the active A* instance and keeps only RoadGraph nodes; other
            // graph types add nothing to Street spawns.
            foreach (NavGraph graph in AstarPath.active.data.graphs)
            {
                if (graph is RoadGraph roadGraph)
                {
                    roadGraph.GetNodes(node => _roadGraphNodes.Add(node));
                }
            }
        }

        private void InitAvailableBuildings()
        {
            for (int i = 0, count = _buildingsController.Buildings.Count; i < count; i++)
            {
                var building = _buildingsController.Buildings[i];

                // A building becomes a candidate only if its roof center lies inside the map bound
                // on the XZ plane and its draft is interactable.
                if (MapEssentials.Map.Bound.Contains(building.RoofCenterPosition.ToVector2XZ()) &&
                    building.Draft.IsInteractable)
                {
                    var id = building.ID;
                    var result = new MarkerPositionResult(building.RoofCenterPosition, building);

                    // Both dictionaries get the same result object, so removing the entry from one
                    // leaves the other entry in place.
                    _abandonedBuildingsPos.Add(id, result);
                    _allBuildingsPos.Add(id, result);
                }
            }
        }

        /// <summary>
        /// Tries three levels in turn: dry edge points first, then any edge point including water,
        /// and finally the bound's minimum corner with a logged exception. The list is therefore
        /// never empty afterwards.
        /// </summary>
        private void InitEdgeOfMapPositions()
        {
            _edgeOfMapPositions.Clear();
            FillEdgeOfMapPositions(false);

            if (_edgeOfMapPositions.Count == 0)
                FillEdgeOfMapPositions(true);

            if (_edgeOfMapPositions.Count == 0)
            {
                Debug.LogException(new Exception("Didn't found any valid edge node"));
                _edgeOfMapPositions.Add(new MarkerPositionResult(MapEssentials.Map.Bound.min.ToVector3XZ()));
            }
        }

        private void FillEdgeOfMapPositions(bool allowPointOnWater)
        {
            var edges = MapEssentials.Map.Bound.GetEdges();

            foreach (var edge in edges)
            {
                // Each edge is sampled by GetPoints(20), turned into 3D points and resolved to
                // graph nodes; the using block disposes the cache after each edge.
                using (var nodesCache = new PathfindingUtils.NodesCache(edge.GetPoints(20).ToVectors3XZAsArray()))
                {
                    foreach (var nodeInfo in nodesCache.NodesInfo)
                        if (allowPointOnWater || !PathfindingUtils.IsWaterNode(nodeInfo.node))
                            _edgeOfMapPositions.Add(new MarkerPositionResult(nodeInfo.position));
                }
            }
        }

        private void DeleteAbandonedBuilding(Building obj)
        {
            _abandonedBuildingsPos.Remove(obj.ID);
        }
        
        private void DeleteBuilding(Building obj)
        {
            _allBuildingsPos.Remove(obj.ID);
        }

        /// <summary>
        /// Picks a random entry from the edge cache, which HqLoaded must have filled.
        /// </summary>
        public Vector3 GetSpawnPointOnMapEdge()
        {
            return _edgeOfMapPositions.GetRandom().Position;
        }

        /// <summary>
        /// Sorts every edge position by 3D distance to the given position and returns the nearest
        /// one.
        /// </summary>
        public Vector3 GetClosestPoint(Vector3 position)
        {
            var closestNodePosition = _edgeOfMapPositions
                .OrderBy(p => Vector3.Distance(p.Position, position))
                .First()
                .Position;

            return closestNodePosition;
        }

        /// <summary>
        ///     Get the position of a rule marker with given settings
        /// </summary>
        /// <param name="spawnSettings">Settings to use to retrieve a position</param>
        public MarkerPositionResult GetMarkerPosition(SpawnSettings spawnSettings)
        {
            // Exact candidates are gathered first because every branch below chooses from them.
            GetMatchingExactPositions(spawnSettings, ref _matchingExactPositions);

            if (!spawnSettings.DontMeasureDistance)
            {
                GetReferencePositions(spawnSettings, ref _referencePositions);

                // With no reference found, the distance range is ignored and the exact candidates
                // are used. Those built by AddPositionResult carry Distance and Angle 0, so
                // GetClosest then takes the first of them.
                if (_referencePositions.Count == 0)
                {
                    Debug.LogWarning("Didn't found position from which distance is measured");
                    return GetMarkerPositionResult(spawnSettings, _matchingExactPositions);
                }

                var minDistance = spawnSettings.MinDistance;
                var maxDistance = spawnSettings.MaxDistance;
                var handleAngle = spawnSettings.handleAngle;
                var referenceCount = _referencePositions.Count;
                var exactPositionCount = _matchingExactPositions.Count;

                if (_markerResults.Count > 0)
                    _markerResults.Clear();

                // Every reference is paired with every exact candidate. For example, 3 references
                // and 10 candidates give up to 30 results, and a candidate can appear once for
                // each reference it is in range of.
                for (var i = 0; i < referenceCount; i++)
                {
                    var referencePosition = _referencePositions[i];

                    for (var j = 0; j < exactPositionCount; j++)
                    {
                        var matchingPos = _matchingExactPositions[j];
                        var exactMatchingPosition = matchingPos.Position.ToVector3XZ();
                        
                        // Distance is measured after ToVector3XZ on both points, and the range is
                        // inclusive. With min 10 and max 50, a pair 50 apart is kept and a pair
                        // 9.9 apart is skipped.
                        var targetDistance = Vector3.Distance(referencePosition.Position.ToVector3XZ(), exactMatchingPosition);

                        if (targetDistance < minDistance || targetDistance > maxDistance)
                            continue;

                        var targetAngle = 0f;
                        if (handleAngle)
                        {
                            // The bearing from reference to candidate is the yaw of LookRotation,
                            // from 0 to 360 degrees, folded into -180 to 180, so 270 becomes -90.
                            targetAngle = Quaternion
                                .LookRotation(
                                    matchingPos.Position.ToVector3XZ() - referencePosition.Position.ToVector3XZ())
                                .eulerAngles.y;

                            if (targetAngle > 180)
                                targetAngle = -360 + targetAngle;
                        }

                        // Keeps the candidate's own Position and clickable, adding the measured
                        // distance and bearing.
                        _markerResults.Add(new MarkerPositionResult(matchingPos.Position, matchingPos.Clickable,
                            targetDistance, targetAngle));
                    }
                }
            }
            else
            {
                return GetMarkerPositionResult(spawnSettings, _matchingExactPositions);
            }

            // Every pair fell outside the range, so null is returned and callers must handle it.
            if (_markerResults.Count == 0)
            {
                Debug.LogError("NO marker results!");
                return null;
            }
            
            return GetMarkerPositionResult(spawnSettings, _markerResults);
        }

        /// <summary>
        /// Picks by priority: GetClosest first, then handleAngle, then a uniform random pick.
        /// Returns null for an empty list.
        /// </summary>
        private static MarkerPositionResult GetMarkerPositionResult(SpawnSettings spawnSettings,
            List<MarkerPositionResult> markerResults)
        {
            if (markerResults.Count == 0)
                return null;

            MarkerPositionResult result;
            var bestMatchIndex = 0;

            if (spawnSettings.GetClosest)
            {
                var bestMatch = markerResults[bestMatchIndex].Distance;

                // Strict less-than keeps the earliest entry when two entries tie.
                for (var i = 1; i < markerResults.Count; i++)
                {
                    if (markerResults[i].Distance < bestMatch)
                    {
                        bestMatch = markerResults[i].Distance;
                        bestMatchIndex = i;
                    }
                }

                result = markerResults[bestMatchIndex];
            }
            else if (spawnSettings.handleAngle)
            {
                // Compares plain differences. With angleFromNorth 90, bearings 80 and -90 differ
                // by 10 and 180, so 80 wins.
                var bestMatch = Math.Abs(spawnSettings.angleFromNorth - markerResults[bestMatchIndex].Angle);

                for (var i = 1; i < markerResults.Count; i++)
                {
                    var distance = Math.Abs(spawnSettings.angleFromNorth - markerResults[i].Angle);

                    if (distance < bestMatch)
                    {
                        bestMatch = distance;
                        bestMatchIndex = i;
                    }
                }

                result = markerResults[bestMatchIndex];
            }
            else
            {
                // Random.Range with int arguments excludes the upper bound, so any index from 0 to
                // Count - 1 can be drawn.
                result = markerResults[UnityEngine.Random.Range(0, markerResults.Count)];
            }

            return result;
        }

        /// <summary>
        /// Fills the given list with candidates of one place type; locationReference chooses
        /// whether the reference id and search specification or the exact ones are read. Most
        /// branches filter by the map bound through AddPositionResult. Abandoned buildings, all
        /// buildings, edge positions, expedition tiles and tile-assigned markers are added without
        /// that check.
        /// </summary>
        private void GetPositions(SpawnSettings spawnSettings, SpawnSettings.PlaceTypeToSpawn placeTypeToSpawn,
            bool locationReference,
            ref List<MarkerPositionResult> positionsResults)
        {
            if (positionsResults.Count > 0)
                positionsResults.Clear();

            switch (placeTypeToSpawn)
            {
                case SpawnSettings.PlaceTypeToSpawn.Street:
                    // Each road node gives one random point on its surface, so repeated lookups
                    // give different street positions.
                    foreach (var node in _roadGraphNodes)
                        AddPositionResult(ref positionsResults, node.RandomPointOnSurface());

                    break;
                case SpawnSettings.PlaceTypeToSpawn.AdaptedBuilding:
                    foreach (var building in _buildingsController.AdaptedBuildings)
                    {
                        if (locationReference)
                        {
                            if (building.Draft.Id == spawnSettings.LocationReferenceId)
                                AddPositionResult(ref positionsResults, building.RoofCenterPosition, building);
                        }
                        else
                        {
                            if (building.Draft.Id == spawnSettings.ExactPlaceToSpawnId)
                                AddPositionResult(ref positionsResults, building.RoofCenterPosition, building);
                        }
                    }

                    break;
                case SpawnSettings.PlaceTypeToSpawn.AbandonedBuilding:
                    positionsResults.AddRange(_abandonedBuildingsPos.Values);
                    break;
                case SpawnSettings.PlaceTypeToSpawn.AbandonedVehicle:
                    foreach (var vehicle in _vehiclesController.Vehicles)
                        AddPositionResult(ref positionsResults, vehicle.transform.position, vehicle);

                    break;
                case SpawnSettings.PlaceTypeToSpawn.Squad:
                    // Iterates squad indices from 0 to SquadsController.AllSquadCount and fetches
                    // each squad with GetSquadByIdx.
                    for (var i = 0; i < SquadsController.AllSquadCount; i++)
                    {
                        var group = _squadsController.GetSquadByIdx(i);
                        AddPositionResult(ref positionsResults, group.Position, group.Clickable);
                    }

                    break;
                case SpawnSettings.PlaceTypeToSpawn.Horde:
                {
                    for (int i = 0, count = _groupsController.Groups.Count; i < count; i++)
                    {
                        var group = _groupsController.Groups[i];
                        // Only groups of the Infected fraction count as hordes.
                        if (group.Fraction == Fraction.Infected)
                            AddPositionResult(ref positionsResults, group.Position, group.Clickable);
                    }

                    break;
                }
                case SpawnSettings.PlaceTypeToSpawn.Marker:
                    var eventMarker = _markersController.GetMarkerById(spawnSettings.markerReferenceId);
                    // A missing marker leaves the list empty instead of throwing.
                    if (!eventMarker)
                        break;
                    
                    // Markers assigned to expedition tile coordinates skip the map bound check.
                    if (eventMarker.HasAssignedExpeditionTileCoords())
                        positionsResults.Add(new MarkerPositionResult(eventMarker.transform.position, eventMarker));
                    else
                        AddPositionResult(ref positionsResults, eventMarker.transform.position, eventMarker);
                    break;
                case SpawnSettings.PlaceTypeToSpawn.EdgeOfMap:
                    positionsResults.AddRange(_edgeOfMapPositions);
                    break;
                case SpawnSettings.PlaceTypeToSpawn.SpecificGroup:
                {
                    foreach (var group in _groupsController.Groups)
                    {
                        // The same id choice as in the AdaptedBuilding case: the reference id for
                        // lookups from GetReferencePositions, the exact id otherwise.
                        var id = locationReference ? spawnSettings.LocationReferenceId : spawnSettings.ExactPlaceToSpawnId;
                        if (group.HasId(id))
                            AddPositionResult(ref positionsResults, group.Position, group.Pointer.ClickableMonoBehaviour);
                    }

                    break;
                }
                case SpawnSettings.PlaceTypeToSpawn.Object:
                    var objectsSearchSpecification = locationReference
                        ? spawnSettings.LocationReferenceSearchSpecification
                        : spawnSettings.ExactObjectToSpawnOnSearchSpecification;

                    // Stored before Find, so AddSearchableObjectToPositionsResult adds into this
                    // list; a later Object search replaces the stored list.
                    _positionResultsReference = positionsResults;
                    _objectsFinder.Find(objectsSearchSpecification, AddSearchableObjectToPositionsResult);
                    break;
                
                case SpawnSettings.PlaceTypeToSpawn.Building:
                    positionsResults.AddRange(_allBuildingsPos.Values);
                    break;
                
                case SpawnSettings.PlaceTypeToSpawn.ExpeditionTile:
                    var tiles = _expeditionTileSeeker.GetMatchingTiles(spawnSettings);
                    positionsResults.AddRange(tiles);
                    break;

                case SpawnSettings.PlaceTypeToSpawn.Tree:
                case SpawnSettings.PlaceTypeToSpawn.LandType:
                    break;
                
                default:
                    // Any enum value without a case throws.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void AddSearchableObjectToPositionsResult(ISearchableObject searchableObject)
        {
            // Known types map to their clickable, and a Group gives its Clickable. Unlisted types
            // give null, and their position is still added.
            IClickable clickable = searchableObject switch
            {
                EventMarker x => x,
                Gameplay.Rebuilding.CustomBuildings.CustomBuildingMonoBehaviour x => x,
                Building x => x,
                Farmland x => x,
                Gameplay.Rebuilding.Towers.Tower x => x,
                Gameplay.Rebuilding.Walls.MedievalWall x => x,
                Gameplay.Rebuilding.Walls.Wall x => x,
                Group x => x.Clickable,
                Vehicle x => x,
                _ => null
            };

            AddPositionResult(ref _positionResultsReference, searchableObject.Position, clickable);
        }

        private void AddPositionResult(ref List<MarkerPositionResult> positionsResults, Vector3 transformPosition,
            IClickable iClickable = null)
        {
            // Points outside the map bound, checked on the XZ plane, are dropped without notice.
            if (MapEssentials.Map.Bound.Contains(transformPosition.ToVector2XZ()))
                positionsResults.Add(new MarkerPositionResult(transformPosition, iClickable));
        }

        private void GetReferencePositions(SpawnSettings spawnSettings,
            ref List<MarkerPositionResult> listWithResults)
        {
            GetPositions(spawnSettings, spawnSettings.LocationReference, true, ref listWithResults);
        }

        /// <summary>
        /// Exact and reference lookups share GetPositions and differ only in the place type and the
        /// flag they pass.
        /// </summary>
        private void GetMatchingExactPositions(SpawnSettings spawnSettings,
            ref List<MarkerPositionResult> listWithResults)
        {
            GetPositions(spawnSettings, spawnSettings.ExactPlaceToSpawn, false, ref listWithResults);
        }

        /// <summary>
        /// Immutable candidate whose Distance and Angle are set only for the measured pairs in
        /// GetMarkerPosition; elsewhere they default to 0.
        /// </summary>
        public class MarkerPositionResult
        {
            public readonly float Angle;
            public readonly IClickable Clickable;
            public readonly float Distance;
            public readonly Vector3 Position;

            public MarkerPositionResult(Vector3 position, IClickable clickable = null, float distance = 0f,
                float angle = 0f)
            {
                Position = position;
                Distance = distance;
                Clickable = clickable;
                Angle = angle;
            }
        }
    }
}
