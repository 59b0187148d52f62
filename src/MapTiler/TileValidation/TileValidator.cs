/*
 * Decides whether a map tile is playable by looking at it together with its eight neighbours.
 * ValidateTile first asks TilesGraphicManager whether the tile is valid; if it is, stats for the
 * 3×3 block are downloaded through TilesStatsManager and, in the callback, merged into one zone
 * record. Validate then walks the configured sequence in order and reports the first rule that
 * matches, or reports the tile playable when none does. On either path the caller's onComplete
 * receives a single ValidationCallback.
 */
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Coordinates;
using MapOperator.Runtime.Utils.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Language;
using MapOperator.Runtime.Geography.Tiles;

namespace MapTiler.TileValidation
{
	public class TileValidator
	{
		private readonly TileValidationsContainer _data;
		private readonly TilesStatsManager _manager;

		public TileValidator(TileValidationsContainer data, TilesStatsManager manager)
		{
			_data = data;
			_manager = manager;
		}

		/// <summary>
		/// Tile Validator is checking zone 3x3 tile's (user tile in center) statistics
		/// against rules stored in _data.validationsSequence list.
		/// </summary>
		internal void ValidateTile(GoogleGeoTileCoordinate tilerTile, Action<ValidationCallback> onComplete)
		{
			var isTileValid = TilesGraphicManager.IsTileValid(tilerTile.Tx, tilerTile.Ty, tilerTile.Zoom);
			
			if (isTileValid)
			{
				var tiles = new GoogleTile[9];
				var index = 0;
				// x runs in the outer loop and y in the inner one, so index 4 is the center tile
				// and index 0 is the (-1, -1) neighbour.
				for (var x = -1; x <= 1; x++)
				{
					for (var y = -1; y <= 1; y++)
					{
						tiles[index] = new GoogleTile(tilerTile.Tx + x, tilerTile.Ty + y, tilerTile.Zoom);
						index++;
					}
				}

				_manager.Download(tiles, list => { OnResultProvided(tilerTile, onComplete, list); });
			}
			else
			{
				// An invalid tile is reported at once, with no download, and id and coords are
				// left unset.
				onComplete?.Invoke(new ValidationCallback()
				{
					type = ValidationResultType.TileIsNotPlayable,
					message = $"tile is not valid"
				});
			}
		}

		private TileStats MergeTileStats(ICollection<TileStats> tileStats)
		{
			// Building counts, areas and volumes, amenity counts and road counts are summed per
			// type; landusage area is instead divided by the number of tiles, including tiles
			// lacking that type, so 900 in one tile of nine becomes 100; connections are summed
			// and cast to byte.
			return new TileStats
			{
				buildings = new TileBuildings
				{
					count = tileStats.Sum(p => p.buildings.count),
					totalArea = tileStats.Sum(p => p.buildings.totalArea),
					totalVolume = tileStats.Sum(p => p.buildings.totalVolume),
				},
				landusages = tileStats.SelectMany(ts => ts.landusages)
					.GroupBy(l => l.type)
					.Select(g => new TileLandusage
					{
						type = g.Key,
						area = g.Sum(l => l.area) / tileStats.Count
					})
					.ToList(),  // Преобразование обратно в List
				amenities = tileStats.SelectMany(ts => ts.amenities)
					.GroupBy(a => a.type)
					.Select(g => new TileAmenity()
					{
						type = g.Key,
						count = g.Sum(a => a.count)
					})
					.ToList(),
				roads = tileStats.SelectMany(ts => ts.roads)
					.GroupBy(r => r.type)
					.Select(g => new TileAmenity()
					{
						type = g.Key,
						count = g.Sum(r => r.count)
					})
					.ToList(),
				connections = (byte)tileStats.Sum(p => p.connections)
			};
		}

		private async void OnResultProvided(GoogleGeoTileCoordinate tile,
			Action<ValidationCallback> onComplete,
			ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats> tiles)
		{
			var validationCallback = await Validate(tile, tiles);
			onComplete?.Invoke(validationCallback);
		}

		private Task<ValidationCallback> Validate(GoogleGeoTileCoordinate tile,  ConcurrentDictionary<GoogleGeoTileCoordinate, TileStats> tiles)
		{
			var zone = MergeTileStats(tiles.Values);
			// The center tile's stats are looked up by its own coordinate, so the download must
			// return an entry for it.
			var center = tiles[tile];

			// Where is evaluated lazily, so rules after the first match are never run; the order
			// of validationsSequence sets priority.
			foreach (var validation in _data.validationsSequence.Where(validation => validation.Validate(zone, center)))
			{
				// The message is the translated text with {buildingsCount} replaced by the zone's
				// summed building count.
				return Task.FromResult(new ValidationCallback
				{
					id = validation.name,
					type = validation.result.type,
					message = LEManager.Get(validation.result.messageTranslationKey)
						.Replace("{buildingsCount}", zone.buildings.count.ToString()),
					coords = tile
				});
			}

			// Reached only when no rule matched; id is left unset.
			return Task.FromResult(new ValidationCallback
			{
				message = $"Validation completed - tile: {tile.Tx}, {tile.Ty} is playable.",
				coords = tile,
				type = ValidationResultType.TileIsPlayable
			});
		}

		[Serializable]
		public struct ValidationCallback
		{
			public ValidationResultType type;
			public string message;
			public string id;
			public GoogleGeoTileCoordinate coords;
		}

		[Serializable]
		public struct ValidationResult
		{
			public ValidationResultType type;
			[TextArea]
			public string messageTranslationKey;
		}

		public enum ValidationResultType
		{
			TileIsPlayable,
			TileIsNotPlayable,
			TileIsPlayableButIsDifficult,
			TileIsNotPlayableButCanBeOpenInMapEditor
		}
	}
}
