/*
 * Zenject factory that builds a gatherable object from a map point and a world position. It
 * instantiates the prefab through the DI container, records the point in the map data and stamps
 * the point's ID on the object. It then registers the object with the container and hands it to
 * the culling group at that position.
 */
using Gameplay.ObjectOnMap;
using MapEssentials;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.Geography.Tiles;
using UnityEngine.Assertions;
using UnityEngine;
using Zenject;
using MapEssentials.TileCulling;

namespace Controllers
{
    public class GatherableObjectsFactory :
        IFactory<OsmPoint, Vector3, GatherableObject, GatherableObject>
    {
        [Inject] private readonly DiContainer _container;
        [Inject] private readonly Map _map;

        /// <summary>
        /// These two fields are filled only by field injection after the constructor runs, so
        /// Create relies on injection having finished.
        /// </summary>
        [Inject] private GatherableObjectContainer _gatherableObjectContainer;
        [Inject] private ObjectCullingManager _objectCullingManager;

        public GatherableObjectsFactory(DiContainer container, Map map)
        {
            _container = container;
            _map = map;
        }

        public GatherableObject Create(OsmPoint osmPoint, Vector3 position, GatherableObject prefab)
        {
            var gatherableObject = _container.InstantiatePrefabForComponent<GatherableObject>(prefab);
            _map.Data.Add(osmPoint);
            // The Id must be set before registering, because the container keys objects by Id.
            gatherableObject.Id = osmPoint.ID;
            gatherableObject.transform.position = position;
            _gatherableObjectContainer.AddGatherableObj(gatherableObject);

            // When no culling group exists at the position, culling registration is skipped but
            // the object is still returned.
            _objectCullingManager.GetGroupAt(position)?.AddObject(new CullingObject(
                gatherableObject.gameObject, CullingObject.DisableMode.Renderers), true);

            return gatherableObject;
        }
    }
}
