/*
 * Builds movement paths that may cross between the zone, handled by the A* PathFinder, and the
 * expedition tile grid, handled by the sibling ExpeditionTilePathfinding component. The
 * callback-based FindPath picks one of four routes from the two zone flags. Zone to zone goes
 * straight to A*. Zone to expedition runs A* to the start of a tile leg and appends it. Expedition
 * to zone walks tiles to the first zone tile and puts them ahead of an A* leg, and expedition to
 * expedition uses tiles only. GetPatchOnTiles is the shared tile step, and every failure reaches
 * the callback as a failed fake path that still names the target.
 */
using System.Collections.Generic;
using Expedition.Pathfinding;
using Gameplay.Units;
using Gameplay.Units.Movements.Paths;
using JetBrains.Annotations;
using Pathfinding;
using Sirenix.Utilities;
using Utilities.Extensions;
using Zenject;
using Gameplay.Units.Movements;

namespace Expedition
{
    public class ExpeditionPathFinder : MonoBehaviourSingleton<ExpeditionPathFinder>
    {
        [Inject] private DecisionPopup.DecisionPopupController _popup;
        [Inject] private SpawnSystem.SpawnSystemController _spawnSystemController;

        private ExpeditionTilePathfinding _expeditionTilePathfinding;

        private const string CantFindPathText = "Can't find path on expedition";

        protected override void Awake()
        {
            base.Awake();
            
            // The tile pathfinder must sit on the same GameObject; every tile route below goes
            // through this reference.
            _expeditionTilePathfinding = GetComponent<ExpeditionTilePathfinding>();
        }

        /// <summary>
        /// The result always arrives through callback. Tile-only routes and failures call it
        /// directly before returning; routes with an A* leg call it when StartPath completes.
        /// </summary>
        public void FindPath(UnityEngine.Vector3 from, UnityEngine.Vector3 to, PathFinder pathFinder, OnPathDelegate callback, bool startFromZone, bool endInZone)
        {
            if (startFromZone)
            {
                if (endInZone)
                {
                    pathFinder.StartPath(from, to, callback);
                }
                else
                {
                    GetExpeditionPathFromZone(from, to,pathFinder, callback);
                }
            }
            else
            {
                if (endInZone)
                {
                    GetReturnFromExpeditionPath(from, to, pathFinder, callback);
                }
                else
                {
                    GetExpeditionPathFromExpedition(from, to, callback);
                }
            }
        }

        private void GetExpeditionPathFromZone(UnityEngine.Vector3 from, UnityEngine.Vector3 to,PathFinder pathFinder, OnPathDelegate callback)
        {
            // Null when the target tile is missing or blocked; otherwise the list starts at a zone
            // point and ends at the exact target.
            List<UnityEngine.Vector3> expeditionPath = GetExpeditionPath(to);
            if (expeditionPath.IsNullOrEmpty()) // can't get there path
            {
                ReturnFailedPath(to, callback);   
                return;
            }
            
            // A* only covers the leg from `from` to the zone point where the tile leg begins. The
            // tile points are appended when it finishes, and originalEndPoint is moved to the real
            // target so the combined path reports the expedition destination rather than the zone
            // edge.
            pathFinder.StartPath(from, expeditionPath[0], p =>
            {
                p.vectorPath.AddRange(expeditionPath);

                if (p is ABPath abPath)
                {
                    abPath.originalEndPoint = expeditionPath[^1];
                }

                callback(p);
            });
        }
        
        /// <summary>
        /// Synchronous tile-only variant that fills the caller's buffer instead of using a
        /// callback. It returns false with the buffer left empty when the target tile is missing or
        /// not walkable.
        /// </summary>
        public bool FindPath(UnityEngine.Vector3 from, UnityEngine.Vector3 to, List<UnityEngine.Vector3> buffer)
        {
            buffer.Clear();
            GetPatchOnTiles(from, to, buffer, out var canGoThere);
            if (!canGoThere)
                
                return false;
 
            // The first point is the start tile's position, so it is overwritten with the exact
            // start: tiles A, B, C give [A, B, to] and end as [from, B, to]. A single point means
            // the tile route had at most one tile, so the path becomes the straight segment [from,
            // to].
            var bufferCount = buffer.Count;
            if (bufferCount > 1)
            {
                buffer[0] = from;
            }
            else if (bufferCount == 1)
            {
                buffer.Clear();
                buffer.Add(from);
                buffer.Add(to);
            }

            return true;

        }
        /// <summary>
        /// Same point shaping as the buffer overload of FindPath, then wrapped in ABPath.FakePath
        /// so the caller gets a finished path without an A* search.
        /// </summary>
        private void GetExpeditionPathFromExpedition(UnityEngine.Vector3 from, UnityEngine.Vector3 to, OnPathDelegate callback)
        {
            var pathPoints = new List<UnityEngine.Vector3>();
            GetPatchOnTiles(from, to, pathPoints, out var canGoThere);
            
            if (!canGoThere)
            {
                ReturnFailedPath(to, callback);   
                return;
            }
            
            var pathPointsCount = pathPoints.Count;
            if (pathPointsCount > 1)
            {
                pathPoints[0] = from;
            }
            else if (pathPointsCount == 1)
            {
                pathPoints.Clear();
                pathPoints.Add(from);
                pathPoints.Add(to);
            }
            var path = ABPath.FakePath(pathPoints);
            callback(path);
        }
        
        /// <summary>
        /// Walks the tile route toward the target and leaves the tiles at the first tile in the
        /// zone, then hands the rest to A*. If no tile is in the zone, a failed path is returned.
        /// </summary>
        private void GetReturnFromExpeditionPath(UnityEngine.Vector3 from, UnityEngine.Vector3 to,PathFinder pathFinder, OnPathDelegate callback)
        {
            var path = new List<UnityEngine.Vector3>();

            var tilesInZone = _expeditionTilePathfinding.FindPath(from, to);

            foreach (var conditionTile in tilesInZone)
            {
                if(!conditionTile.IsInZone)
                    continue;
                var pathPoint = ExpeditionGrid.TileCoordToWorldPosition(conditionTile.TileCoords, true);
                
                // If the zone tile is blocked the buffer stays empty, so a failed path is returned.
                GetPatchOnTiles(from, pathPoint, path, out var canGoThere);
                if (!canGoThere)
                {
                    ReturnFailedPath(to, callback);
                    return;
                }
                // The first point becomes the exact start. When more points remain, the last one,
                // the zone tile itself, is dropped so A* starts from the last expedition point
                // clamped onto the zone. With a single point the list is just [from], and A*
                // starts from its clamped position.
                path[0] = from;

                if (path.Count > 1)
                {
                    path.RemoveAt(path.Count-1);
                }
                
                // Only the first zone tile is used; the return stops the loop after it.
                pathFinder.StartPath(ClampPointToZone(path.GetLast()), to, p =>
                {
                    // The tile points go ahead of the A* points so the result runs in order from
                    // `from` to `to`.
                    p.vectorPath.InsertRange(0, path);
                    callback(p);
                });
                return;
            }

            ReturnFailedPath(to, callback);
        }

        [CanBeNull]
        private List<UnityEngine.Vector3> GetExpeditionPath(UnityEngine.Vector3 target)
        {
            // return expedition path if can reach for zone or empty path if can't

            // get part of the path in the expedition zone
            var path = new List<UnityEngine.Vector3>();

            //get clamp point  if target  out the zone
            var start = ClampPointToZone(target);
            
            // The tile leg runs from the clamped point out to the target, so it covers only the
            // stretch between the zone and the target.
            GetPatchOnTiles(start, target,path, out var canGoThere);

            if (!canGoThere)
            {
                // if end point blocked return null
                return null;
            }


            // GetPatchOnTiles always ends with the target, so at least one point is here. With two
            // or more, the first point moves halfway toward the next: (0,0,0) and (2,0,4) give
            // (1,0,2). The clamp of that shifted point is then put at the front as the handover
            // point for A*.
            if (path.Count >= 2)
            {
                MoveFirstPathPointTowardSecondByHalf(path);
            }
            path.Insert(0, ClampPointToZone(path[0]));

            return path;
        }
        

        /// <summary>
        /// Appends to buffer without clearing it. The end tile is checked first, and if it is
        /// missing or not walkable nothing is added. Otherwise every tile of the route except the
        /// last adds its world position and the exact endPos stands in for the last tile. A route
        /// of n tiles gives n points, and an empty route gives just [endPos].
        /// </summary>
        private void GetPatchOnTiles(UnityEngine.Vector3 startPos, UnityEngine.Vector3 endPos, List<UnityEngine.Vector3> buffer, out bool canGoThere)
        {

            var endTile = _expeditionTilePathfinding.GetTile(endPos);
            
            canGoThere = endTile != null && endTile.IsWalkable;
            if (!canGoThere)
            {
                return;
            }
            
            var path = _expeditionTilePathfinding.FindPath(startPos, endPos);
            for (var i = 0; i < path.Count - 1; i++)
            {
                var pathPoint = ExpeditionGrid.TileCoordToWorldPosition(path[i].TileCoords, true);
                buffer.Add(pathPoint);
            }
            buffer.Add(endPos);
        }

        /// <summary>
        /// The caller must supply at least two points, as GetExpeditionPath does before calling.
        /// </summary>
        public void MoveFirstPathPointTowardSecondByHalf(List<UnityEngine.Vector3> path)
        {
            path[0] += (path[1] - path[0]) / 2f;
        }
        
        /// <summary>
        /// Halves the last segment from its end; a list of fewer than two points is left as it is.
        /// </summary>
        public void MoveLastPathPointTowardPenultimateByHalf(List<UnityEngine.Vector3> path)
        {
            if (path.Count >= 2)
            {
                path[^1] += (path[^2] - path[^1]) / 2f;
            }
        }
        
        private UnityEngine.Vector3 ClampPointToZone(UnityEngine.Vector3 targetPos)
        {
            return _spawnSystemController.GetClosestPoint(targetPos);
        }

        /// <summary>
        /// The fake path is empty and failed, yet originalEndPoint still carries the requested
        /// target so the callback can tell which destination could not be reached.
        /// </summary>
        private void ReturnFailedPath(UnityEngine.Vector3 to, OnPathDelegate callback)
        {
            var failedPath = ABPath.FakePath(new List<UnityEngine.Vector3>());
            failedPath.originalEndPoint = to;
            failedPath.FailWithError(CantFindPathText);
            callback(failedPath);
        }
    }
}
