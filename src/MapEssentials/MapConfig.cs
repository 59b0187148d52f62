/*
 * Holds the main map settings asset and small map helpers. A readonly signal struct carries an OSM
 * id and object type. An override asset writes configured tags onto matching objects in loaded map
 * data. Two providers read the active game camera to report a world position and tile zoom levels.
 * The position provider tolerates a missing camera, while the zoom provider's live query needs
 * one.
 */
using System.Collections.Generic;
using Cameras;
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Configs.Tiles;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Providers;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace MapEssentials
{
    public readonly struct RemoveOsmObjectSignal
    {
        public readonly long Id;
        public readonly OsmObjectsTypes Type;

        public RemoveOsmObjectSignal(long id, OsmObjectsTypes type)
        {
            Id = id;
            Type = type;
        }
    }

    /// <summary>
    /// The Range attributes only limit values edited in the Inspector; assigning from code is not
    /// clamped.
    /// </summary>
    [CreateAssetMenu(menuName = "Configs/Map/Main", fileName = "MapConfig")]
    public class MapConfig : Config
    {
        [Range(1, 100)]
        public int paddingSize = 1;
        /// <summary>
        /// Read-only alias of paddingSize, which stays the serialized field.
        /// </summary>
        public int Padding => paddingSize;
        [Range(0, 5)]
        public int borderSize = 1;
        [Range(8, 30)]
        public int startingZoom = 15;
        public ServersConfig serversConfig;
        public MapOperator.Runtime.Configs.MapConfig tileConfig;
        public MapGeneratorConfigs mapGeneratorConfigs;
        public CacheConfig citySuggestionCacheConfig;
        public CacheConfig citySuggestionLatLonCacheConfig;
        public GraphicTileConfig tilerGraphicsConfig;
        public OsmObjectTagsOverride OsmObjectTagsOverride;
        public bool streetlights;
        public bool trees;
        public bool roofElements;
        public bool vehicles;
        public bool entrances;
        public bool bins;
        public bool navMesh;
        public bool tracks;
        public bool barriers;
        public bool missingBuildings;
        public bool banners;
        public bool graveyards;
        public bool balconies;
        public bool driveways;
        public bool osmPoints;
        public bool decorations;
        public bool UseTerrain;
        public bool UseTerrainElevation;
        public bool grass;
    }
    
    [CreateAssetMenu(fileName = "OsmObjectTagsOverride", menuName = "SELROZO/OsmObjectTagsOverride", order = 0)]
    public class OsmObjectTagsOverride : ScriptableObject
    {
        public List<OsmObjectTags> Objects;

        /// <summary>
        /// Builds a lookup keyed by OsmID, then walks every object in the map data and writes each
        /// listed tag onto the object whose OsmId matches. An empty list returns before any map
        /// data is read. Dictionary.Add throws ArgumentException if two entries share an OsmID.
        /// </summary>
        public void Apply(MapData mapData)
        {
            if (Objects.Count == 0)
            {
                return;
            }

            var dictionary = new Dictionary<long, OsmObjectTags>();

            for (int i = 0; i < Objects.Count; i++)
            {
                dictionary.Add(Objects[i].OsmID, Objects[i]);
            }

            foreach (OsmObject osmObject in mapData.AllObjects())
            {
                if (dictionary.TryGetValue(osmObject.OsmId, out OsmObjectTags tags))
                {
                    foreach (OsmTag tag in tags.Tags)
                    {
                        osmObject.Tags.AddOrReplace(tag.Key, tag.Value);
                    }
                }
            }
        }

        [System.Serializable]
        public class OsmObjectTags
        {
            public long OsmID;
            public List<OsmTag> Tags;
        }
    }

    public class GameCameraPositionProvider : IPositionProvider
    {
        /// <summary>
        /// Returns the point under the screen centre, with its Y set from the camera transform's
        /// height. It returns Vector3.zero when no camera is active.
        /// </summary>
        public Vector3 GetPosition() =>
            GameCamera.Active != null ? GameCamera.Active.GetScreenCenterInWorldSpace().SetY(GameCamera.Active.transform.position.y) : Vector3.zero;
    }

    public class GameCameraTileZoomProvider : ITileZoomProvider
    {
        /// <summary>
        /// Static, so the config is fetched once when the type is first used and is shared by all
        /// instances.
        /// </summary>
        private static readonly GameCameraParameters s_gameCameraParameters = Configs.GetConfig<GameCameraParameters>();
        private readonly int _highestZoom;
        private readonly int _lowestZoom;

        /// <summary>
        /// Zoom entries 3 and 0 are read once here and cached as the highest and lowest tile zoom.
        /// </summary>
        public GameCameraTileZoomProvider()
        {
            _highestZoom = s_gameCameraParameters.GetZoom(3).tileZoom;
            _lowestZoom = s_gameCameraParameters.GetZoom(0).tileZoom;
        }

        public int GetHighestTileZoom() => _highestZoom;
        public int GetLowestTileZoom() => _lowestZoom;
        /// <summary>
        /// Queried on every call and dereferences GameCamera.Active directly, so an active camera
        /// must exist.
        /// </summary>
        public int GetTileZoom() => GameCamera.Active.GetTileZoom();
    }
}
