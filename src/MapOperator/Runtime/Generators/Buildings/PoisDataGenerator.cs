/*
 * Collects points of interest in two passes. First, each building whose own tags pass IsUsed
 * becomes a POI at its game object position. Second, each tagged map point that passes IsUsed
 * becomes a POI and is attached to the first building whose footprint contains it. Every POI goes
 * into PoiDatas, keyed by id, whether or not it belongs to a building. Buildings must already
 * exist, because both passes read BuildingsGenerator.Buildings.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.ConvertedData;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Providers.Poi;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Buildings
{
    /// <summary>
    /// Makes the points of interest: a building whose own tags name a used POI gets one with the
    /// building's id, and every tagged OSM point inside a building footprint is added to it.
    /// </summary>
    public class PoisDataGenerator : Generator
    {
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;
        [GeneratorInject(false)] private MapData _mapData;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private IUsedPoiProvider _poiProvider;

        /// <summary>
        /// Building POIs are keyed by building ID and point POIs by OSM id, so an id that repeats
        /// overwrites the earlier dictionary entry; building lists still hold both objects.
        /// </summary>
        private readonly Dictionary<long, PoiData> _poiDatas = new Dictionary<long, PoiData>();

        public Dictionary<long, PoiData> PoiDatas => _poiDatas;

        protected override Task GenerateAsync(CancellationToken token)
        {
            var buildings = _buildingsGenerator.Buildings;
            foreach (var building in buildings)
            {
                if (IsUsed(building.Data.Tags))
                {
                    var center = building.Data.UnitySpacePosition.GameObjectPosition;
                    var poi = new PoiData(building.ID, building.Data.OsmId, center, building.Data.Tags);
                    _poiDatas[poi.Id] = poi;
                    building.PointsOfInterest.Add(poi);
                }
            }

            var points = _mapData.Points;
            for (int i = 0; i < points.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var point = points[i];
                // Points with null or empty tags are skipped before any lookup is made.
                if (point.Tags == null || point.Tags.Count == 0 || !IsUsed(point.Tags))
                {
                    continue;
                }

                // Only x and z are used for the footprint test; the full 3D position is kept on
                // the POI.
                var position = _positionMapper.ToUnitySpace(point.Point);
                var planar = new Vector2(position.x, position.z);
                var building = FindBuilding(buildings, planar);
                var poi = new PoiData(point.OsmId, point.OsmId, position, point.Tags);
                _poiDatas[poi.Id] = poi;
                // A point inside no footprint is still kept in PoiDatas; it is just not attached
                // to any building.
                building?.PointsOfInterest.Add(poi);
                Progress = (float)i / points.Count;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A tag known to the POI provider; without a provider, any amenity or shop tag.
        /// </summary>
        private bool IsUsed(Dictionary<string, string> tags)
        {
            if (tags == null)
            {
                return false;
            }

            foreach (var tag in tags)
            {
                // With a provider, any tag it returns non-null for counts. Without one, only the
                // key is checked, so amenity=bench or shop=anything counts.
                bool used = _poiProvider != null ? _poiProvider.Get(new OsmTag(tag.Key, tag.Value)) != null : tag.Key == "amenity" || tag.Key == "shop";
                if (used)
                {
                    return true;
                }
            }

            return false;
        }

        private static Building FindBuilding(List<Building> buildings, Vector2 point)
        {
            foreach (var building in buildings)
            {
                // The bounding box rejects most buildings cheaply before the polygon test. Where
                // footprints overlap, the first building in list order wins.
                if (building.AABB.Contains(point) && building.Data.UnitySpacePosition.FoundationPolygon.Contains(point))
                {
                    return building;
                }
            }

            return null;
        }
    }
}
