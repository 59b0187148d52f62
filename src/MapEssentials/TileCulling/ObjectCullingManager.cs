/*
 * Splits the map into a grid of ObjectCullingGroup cells at tile zoom 18, with one bounding sphere
 * per cell registered in a Unity CullingGroup. That CullingGroup watches the markers camera.
 * Visibility events switch the matching cell on or off by index, since spheres and groups share
 * the same index. Zenject calls Initialize, which builds the grid and waits for the map's first
 * OnGenerated. On that event the loose crossing objects are moved into their cells, and every cell
 * is enabled and refreshed. Lookup methods turn world positions into cells and indices for callers
 * placing objects.
 */
using System.Collections.Generic;
using Cameras;
using JetBrains.Annotations;
using MapOperator.Runtime.Geography;
using MapOperator.Runtime.Geography.Tiles;
using Unity.Collections.LowLevel.Unsafe;
using UnityEngine;
using Utilities.Grids;
using Zenject;
using MapOperator.Runtime.Geography.Coordinates;

namespace MapEssentials.TileCulling
{
    public class ObjectCullingManager : MonoBehaviour
    {
        private ObjectCullingGroup[] _groups;
        private CullingGroup _cullingGroup;
        private float _groupSize;
        private int _mapWidth;
        private bool _state = true;
        [Inject]
        public void Initialize(Map map)
        {
            _cullingGroup = new CullingGroup();
            _cullingGroup.targetCamera = GameCamera.Active.MarkersCamera;
            _cullingGroup.onStateChanged += OnGroupStateChange;

            CreateGroups(map, 18);

            map.OnGenerated += OnMapGenerated;
        }

        private void OnMapGenerated(Map map)
        {
            // Unsubscribes first so the setup runs only for the first generation.
            map.OnGenerated -= OnMapGenerated;
            AddCrossings();
            foreach (var objectCullingGroup in _groups)
            {
                objectCullingGroup.enabled = true;
                objectCullingGroup.Refresh();
            }
        }

        private void AddCrossings()
        {
            // Requires a "MapObjects" object with a "Crossings" child in the scene.
            var crossingsTransform = GameObject.Find("MapObjects").transform.Find("Crossings");
            // Always takes child 0. Each pass moves that child out of Crossings, either by
            // reparenting it into a group or by detaching it, so the loop ends once the list is
            // empty.
            while (crossingsTransform.childCount > 0)
            {
                var child = crossingsTransform.GetChild(0);
                var group = GetGroupAt(child.position);

                if (group != null)
                {
                    group.AddObject(new CullingObject(child.gameObject, CullingObject.DisableMode.GameObject), true);
                }
                else
                {
                    // Destroy is deferred to the end of the frame, so detaching first is what
                    // removes the child from childCount now.
                    child.parent = null;
                    GameObject.Destroy(child.gameObject);
                }
            }
        }

        private void OnDestroy()
        {
            _cullingGroup.Dispose();
            _cullingGroup = null;
        }

        private void OnGroupStateChange(CullingGroupEvent sphere)
        {
            // While disabled through SetState(false), visibility changes are ignored and cells
            // keep their current state.
            if (!_state)
            {
                return;
                
            }
            if (sphere.hasBecomeVisible)
            {
                _groups[sphere.index].SetState(true);
            }

            if (sphere.hasBecomeInvisible)
            {
                _groups[sphere.index].SetState(false);
            }
        }
       
        /// <summary>
        /// The group cell size is the Unity size of the zoom-level tile at the world origin. The
        /// source grid is scaled by 2^(zoom − base zoom) per axis. For example, a base zoom of 16
        /// gives a factor of 4, and a 3×2 grid becomes 12×8 = 96 cells. The zoom passed in must not
        /// be below the grid's base zoom.
        /// </summary>
        private void CreateGroups(Map map, int zoom)
        {
            var tileGrid = map.TileGrid;
            var topLeftMeters = map.Mapper.GetMercatorGrid().MetersToTile(map.Mapper.ToGeoMeterCoordinate(Vector3.zero), zoom);
            _groupSize = map.Mapper.GetUnityTileSize(topLeftMeters);
            
            var zoomFactor = TwoPowX(zoom - tileGrid.ZeroTile.Zoom);
            var  groupsTileGrid = new TileGrid(new GoogleTile(MercatorGrid.ConvertToGoogleTileCoordinate(topLeftMeters)), new Vector2Int(zoomFactor * tileGrid.Width, zoomFactor * tileGrid.Height), Vector2Int.zero,TileGridAlignment.TopLeft);
            var length = groupsTileGrid.Tiles.Length;
            _mapWidth = groupsTileGrid.Width;
            var spheres = new BoundingSphere[length];
            var mapObjectsParent = new GameObject("GroupedMapObjects");
            _groups = new ObjectCullingGroup[length];

            for (int x = 0; x < groupsTileGrid.Tiles.GetLength(0); x++)
            {
                for (int y = 0; y < groupsTileGrid.Tiles.GetLength(1); y++)
                {
                  
                    UnityTile tile = groupsTileGrid.Tiles[x, y];
                    Vector3 position = tile.GetWorldPosition(_groupSize);
                    var group = CreateGroup(tile.GoogleTile,position, _groupSize, mapObjectsParent.transform);

                    int index = GridHelper.CellToIndex(x, y, groupsTileGrid.Width);
                    _groups[index] = group;
                    spheres[index] = new BoundingSphere(position, _groupSize * ObjectCullingGroup.SizeToRadius);
                }
            }


            // Both arrays are filled at the same index, so a CullingGroupEvent index addresses
            // _groups directly.
            _cullingGroup.SetBoundingSpheres(spheres);
            _cullingGroup.SetBoundingSphereCount(length);
        }

        private static int TwoPowX(int power) => 1 << power;

        private ObjectCullingGroup CreateGroup(GoogleTile googleTile, Vector3 position, float size, Transform parent)
        {
            var group = new GameObject($"{googleTile.ToString()}", typeof(ObjectCullingGroup))
            {
                transform = { position = position, parent = parent }
            }.GetComponent<ObjectCullingGroup>();

            // Cells start disabled and are enabled once the map has been generated.
            group.enabled = false;
            group.SetSize(size);

            return group;
        }
        
        [CanBeNull]
        public ObjectCullingGroup GetGroupAt(Vector3 position)
        {
            // A negative index or one past the array end returns null.
            var cell = position.WorldToCellPosition(_groupSize);
            var index = GridHelper.CellToIndex(cell.X, cell.Y, _mapWidth);
            if (index < 0)
            {
                return null;
            }
            
            return _groups.Length > index ? _groups[index] : null;
        }

        /// <summary>
        /// Yields the cells covering the square of side 2·radius around the position on X and Z. It
        /// runs lazily, and may yield null for indices past the end of the array, so callers must
        /// handle null.
        /// </summary>
        public IEnumerable<ObjectCullingGroup> GetGroupsAt(Vector3 position, float radius)
        {
            var startCell = (position - new Vector3(radius, 0, radius)).WorldToCellPosition(_groupSize);
            var endCell = (position + new Vector3(radius, 0, radius)).WorldToCellPosition(_groupSize);
            for (var x = startCell.X; x <= endCell.X; x++)
            {
                for (var y = startCell.Y; y <= endCell.Y; y++)
                {
                    var index = GridHelper.CellToIndex(x, y, _mapWidth);
                    if (index >= 0)
                    {
                        yield return _groups.Length > index ? _groups[index] : null;
                    }
                }
            }
            
        }

        public void SetState(bool state)
        {
            _state = state;
        }
    }
}
