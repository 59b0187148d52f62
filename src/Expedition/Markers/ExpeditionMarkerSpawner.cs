/*
 * Reacts to map generation by storing the loaded map's reference tile coordinate in a static field
 * and registering zone and grid markers. It also instantiates the marker prefab for a given ID
 * under the UI container.
 */
using MapOperator.Runtime.Geography.Coordinates;
using Zenject;
using UnityEngine;

namespace Expedition.Markers
{
    public class ExpeditionMarkerSpawner : MonoBehaviour
    {
        public RectTransform container;
        [SerializeField]
        private ExpeditionMarkersContainer markersData;
        
        public static GoogleGeoTileCoordinate LoadedCoords;
        
        [Inject]
        private void Init(MapEssentials.Map map)
        {
            map.OnGenerated += OnLoadMapHandler;
        }

        private void OnLoadMapHandler(MapEssentials.Map map)
        {
            // Ty is moved back by Size.x minus one, so a map of size 5 gives the source Ty minus
            // 4.
            LoadedCoords = new GoogleGeoTileCoordinate(MapEssentials.Map.Coordinate.Tx, MapEssentials.Map.Coordinate.Ty - (map.Size.x - 1), MapEssentials.Map.Coordinate.Zoom);
            MarkersManager.Instance.AddMarker(new DefaultMarkerData(MarkerID.Zone, null, true));
            MarkersManager.Instance.AddMarker(new DefaultMarkerData(MarkerID.Grid, null, true));
        }

        public Marker SpawnInZone(MarkerID id)
        {
            return Instantiate(markersData.GetMarker(id), Vector3.zero, Quaternion.identity, container);
        }
    }
}
