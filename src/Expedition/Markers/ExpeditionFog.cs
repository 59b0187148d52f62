/*
 * Every two seconds of gameplay time, finds the expedition tiles near squads that are outside the
 * map bounds and clears the fog on them. It restores fog on tiles that no squad covers any more.
 * Each such squad samples four points offset diagonally by 70 world units, and tiles in the zone
 * and duplicates are skipped. The previous set is kept so the fog is touched only when the set
 * changes.
 */
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using Gameplay.Units;
using MapEssentials;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Zenject;

namespace Expedition.Markers
{
    public class ExpeditionFog : MonoBehaviour
    {
        private const float ViewDistanceInWorldUnits = 70f;
        private const float TimeToCheckInGameplayTime = 2f;
        
        private readonly List<GoogleGeoTileCoordinate> _tempTilesWithSquad = new List<GoogleGeoTileCoordinate>();
        
        /// <summary>
        /// Both axes shift by 70, so the samples sit about 99 units away, at the corners of a
        /// 140-unit square around the squad.
        /// </summary>
        private readonly Vector3[] _neighboursTiles = new Vector3[]
        {
            ((Vector3.left + Vector3.back) * ViewDistanceInWorldUnits),
            ((Vector3.right + Vector3.back) * ViewDistanceInWorldUnits),
            ((Vector3.left + Vector3.forward) * ViewDistanceInWorldUnits),
            ((Vector3.right + Vector3.forward) * ViewDistanceInWorldUnits)
        };

        private SquadsController _squadsController;
        private ExpeditionTilesInteraction _interaction;

       
        private List<GoogleGeoTileCoordinate> _tilesWitchSquad = new List<GoogleGeoTileCoordinate>();
        
        private float _elapsedTime;
        
        private void Awake()
        {
            _interaction = GetComponent<ExpeditionTilesInteraction>();
        }

        [Inject]
        private void Inject(SquadsController squadsController)
        {
            _squadsController = squadsController;
        }
        
        private void Update()
        {
            // The first check happens once 2 gameplay seconds have built up, not on the first
            // frame.
            if (_elapsedTime >= TimeToCheckInGameplayTime)
            {
                CheckSquadsPosition();
                
                _elapsedTime = 0;
            }

            _elapsedTime += TimeController.GameplayDeltaTime;
        }

        private void CheckSquadsPosition()
        {
            _tempTilesWithSquad.Clear();

            for (var squadIndex = 0; squadIndex < _squadsController.Squads.Count; squadIndex++)
            {
                // Squads inside the map bounds reveal nothing here.
                if (Map.Bound.Contains(_squadsController.Squads[squadIndex].Position.ToVector2XZ()))
                    continue;
                
                for (var neighbourTileIndex = 0; neighbourTileIndex < _neighboursTiles.Length; neighbourTileIndex++)
                {
                    var coord =
                        ExpeditionGrid.WorldPosToTileCoordinate(_squadsController.Squads[squadIndex].Position +
                                                                _neighboursTiles[neighbourTileIndex]);
                    
                    if (ExpeditionGrid.IsInZone(coord) || _tempTilesWithSquad.Contains(coord))
                        continue;
                    
                    _tempTilesWithSquad.Add(coord);
                }
            }

            // SequenceEqual is order-sensitive, so the same tiles found in a different squad order
            // still count as a change and rerun both updates.
            if (_tilesWitchSquad.SequenceEqual(_tempTilesWithSquad))
                return;

            foreach (var tile in _tempTilesWithSquad)
                _interaction.GetTile(tile)?.SetFog(false);
            // Tiles that are no longer covered get their fog back; a null from GetTile skips that
            // tile.
            foreach (var tile in _tilesWitchSquad.Except(_tempTilesWithSquad))
                _interaction.GetTile(tile)?.SetFog(true);

            _tilesWitchSquad = new List<GoogleGeoTileCoordinate>(_tempTilesWithSquad);
        }
    }
}
