/*
 * Filters the expedition grid's available tiles by spawn settings and returns their pivots as
 * marker position results. One filter drops tiles that already have a live event marker assigned.
 * Another drops tiles whose Manhattan distance to the nearest map zone coordinate lies outside an
 * inclusive range. The same result list instance is cleared and refilled on each call, so a caller
 * holding an earlier result sees it overwritten.
 */
using System.Collections.Generic;
using EventsSystem;
using Expedition;
using Gameplay.ObjectsSearching;
using MapEssentials;
using SpawnSystem;
using UnityEngine;
using Zenject;

public class ExpeditionTileSeeker
{
    [Inject] private ExpeditionGridController _expeditionGridController;
    [Inject] private MarkersController _markersController;
    [Inject] private Map _map;
    
    /// <summary>
    /// This list is reused across calls instead of allocated each time. Copy it if the contents
    /// must outlive the next GetMatchingTiles call.
    /// </summary>
    private readonly List<SpawnSystemController.MarkerPositionResult> _results = new();

    public List<SpawnSystemController.MarkerPositionResult> GetMatchingTiles(SpawnSettings spawnSettings)
    {
        if (_results.Count > 0)
            _results.Clear();

        for (int i = 0; i < _expeditionGridController.AvailableExpeditionTiles.Count; i++)
        {
            var expeditionTile = _expeditionGridController.AvailableExpeditionTiles[i];
            
            if (spawnSettings.tilesWithoutMarkers)
            {
                if(AnyMarkerAssignedToTile(expeditionTile))
                    continue;
            }
            
            if(spawnSettings.checkRange)
                 if (!IsTileInRange(expeditionTile.Tx, expeditionTile.Ty, spawnSettings.range))
                 {
                     continue;
                 }
            

            _results.Add(new SpawnSystemController.MarkerPositionResult(expeditionTile.Pivot, null, 0, 0));
        }

        return _results;
    }

    private bool AnyMarkerAssignedToTile(ExpeditionTilerTile expeditionTile)
    {
        for (int i = _markersController.Objects.Count-1; i >=0; i--)
        {
            // Unity's bool conversion on the marker skips entries that have been destroyed.
            if (_markersController.Objects[i] is EventMarker eventMarker && eventMarker)
            {
                if (expeditionTile.Coords.Equals(eventMarker.AssignedExpeditionTileCoords))
                {
                    return true;
                }
            }
        }

        return false;
    }

    public bool IsTileInRange(int expeditionTileTx, int expeditionTileTy, Vector2Int range)
    {
        // With no zone coordinates, the distance stays int.MaxValue and fails any range whose
        // maximum is below it.
        int distance = int.MaxValue;
        
        for (int i = 0; i < _map.ZoneCoords.Count; i++)
        {
            var zoneCoords = _map.ZoneCoords[i];
            
            int xDiff = Mathf.Abs(expeditionTileTx - zoneCoords.x);
            int yDiff = Mathf.Abs(expeditionTileTy - zoneCoords.y);

            // Manhattan distance, for example tile (5,3) against zone (2,1) gives 3 + 2 = 5.
            int currentDistance = xDiff + yDiff;
            
            if(currentDistance < distance)
                distance = currentDistance;
        }
        
        
        // Both bounds are inclusive, so a distance of 5 passes the range (5,6). The check uses the
        // nearest zone only.
        if (distance >= range.x && distance <= range.y)
            return true;
        
        return false;
    }
}
