/*
 * Creates debris objects either from saved OSM points or at a position. Non-decoration debris is
 * written back into map data as an OSM point whose tags hold rotation, scale and prefab name, so
 * the OSM overload can rebuild it later. Saved and non-decoration debris is registered as
 * gatherable, and all debris is added to the culling group at its position when one exists.
 */
using System;
using Controllers;
using Gameplay;
using MapEssentials.TileCulling;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Utils.Extensions;
using Unity.Mathematics;
using UnityEngine;
using Zenject;

namespace MapEssentials.Temp
{
    public class DebrisFactory : IFactory<Vector3, bool, Debris>, IFactory<OsmPoint, Debris>
    {
        [Inject]
        private BuildingDestructionConfig _destructionConfig;

        [Inject]
        private GatherableObjectContainer _gatherableObjectContainer;

        [Inject]
        private ObjectCullingManager _objectCullingManager;

        private readonly DiContainer _container;
        private readonly DebrisContainer _debrisContainer;
        private readonly Map _map;

        public DebrisFactory(DebrisContainer debrisContainer, DiContainer container, Map map)
        {
            _debrisContainer = debrisContainer;
            _container = container;
            _map = map;
        }

        /// <summary>
        /// Rebuilds saved debris: position from the point, yaw and scale from tags parsed with
        /// invariant culture, and prefab by name with a random fallback.
        /// </summary>
        public Debris Create(OsmPoint osmPoint)
        {
            var pos = _map.Mapper.ToUnitySpace(osmPoint.Point);
            osmPoint.TryGetOsmValue("rotation", TryParseInvariant, out float dir);
            osmPoint.TryGetOsmValue("scale", TryParseInvariant, out float scale);
            osmPoint.Tags.TryGetValue("prefab", out string prefabName);
            var debris = _container.InstantiatePrefabForComponent<Debris>(GetPrefab(prefabName));
            debris.transform.position = pos;
            debris.transform.rotation = Quaternion.Euler(0, dir, 0);
            debris.UpdateAABB();
            debris.Init(scale);
            // Reuses the saved point's ID so the object stays linked to its map data entry.
            debris.Id = osmPoint.ID;
            _gatherableObjectContainer.AddGatherableObj(debris);

            var group = _objectCullingManager.GetGroupAt(pos);
            group?.AddObject(
                new CullingObject(debris.gameObject, CullingObject.DisableMode.Renderers),
                true); //tiles with added debris should get loaded in as they are pre-seeded

            return debris;
        }
        
        public Debris Create(Vector3 position, bool isDecoration)
        {
            var prefab = GetPrefab();
            var debris = _container.InstantiatePrefabForComponent<Debris>(prefab);
            var transform = debris.transform;
            // The integer overload of Random.Range excludes its maximum, so yaw is a whole degree
            // from 0 to 359.
            transform.localRotation = Quaternion.Euler(0, UnityEngine.Random.Range(0, 360), 0);
            transform.position = position;
            debris.UpdateAABB();

            var scale = UnityEngine.Random.Range(_destructionConfig.debriMinScale, _destructionConfig.debriMaxScale);
            debris.Init(scale);
            if (!isDecoration)
            {
                // The tags mirror what the OSM overload reads back. Invariant culture keeps '.' as
                // the decimal separator whatever the system locale is.
                var osmPoint = new OsmPoint
                {
                    Point = _map.Mapper.ToGeoMeterCoordinate(debris.transform.position),
                    Tags = new()
                    {
                        {"debris", "yes"},
                        {"rotation", debris.transform.eulerAngles.y.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                        {"scale", scale.ToString(System.Globalization.CultureInfo.InvariantCulture)},
                        {"prefab", prefab.name},
                    }
                };
                _map.Data.Add(osmPoint);
                // The ID is read after Add, linking the object to its map data entry.
                debris.Id = osmPoint.ID;
                _gatherableObjectContainer.AddGatherableObj(debris);
            }

            // GetGroupAt may return null, in which case the debris is not culled.
            var group = _objectCullingManager.GetGroupAt(position);
            //tiles with added debris should get loaded in as they are pre-seeded
            group?.AddObject(new CullingObject(debris.gameObject, CullingObject.DisableMode.Renderers), true);

            return debris;
        }

        /// <summary>
        /// Matches the invariant formatting used when the tags were written.
        /// </summary>
        private static bool TryParseInvariant(string value, out float result)
        {
            return float.TryParse(value, System.Globalization.NumberStyles.Float,
                System.Globalization.CultureInfo.InvariantCulture, out result);
        }

        private Debris GetPrefab()
        {
            // The integer overload excludes the upper bound, so every index is valid when the
            // array is not empty.
            return _debrisContainer.DebriPrefabs[UnityEngine.Random.Range(0, _debrisContainer.DebriPrefabs.Length)];
        }

        /// <summary>
        /// Linear search by prefab name; an unknown or null name falls back to a random prefab.
        /// </summary>
        private Debris GetPrefab(string name)
        {
            for (int i = 0; i < _debrisContainer.DebriPrefabs.Length; i++)
            {
                if (_debrisContainer.DebriPrefabs[i].name == name)
                {
                    return _debrisContainer.DebriPrefabs[i];
                }
            }

            return GetPrefab();
        }
    }
}
