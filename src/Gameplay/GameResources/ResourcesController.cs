/*
 * Spawns resources in the world from crates and tracks them by each resource's ID until the
 * resource reports its destruction. A spawn position is snapped to the nearest pathfinding node
 * inside the map bounds, or to a tile of the expedition grid outside them, optionally after a
 * random offset. The tracked set is written to the save data as a list of serialized resources,
 * and Load rebuilds it from there.
 */
using System.Collections.Generic;
using Expedition;
using Gameplay.InGameResources;
using Gameplay.Signals;
using Gameplay.Units;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using MapOperator.Runtime.Utils.Extensions;
using Newtonsoft.Json;
using Pathfinding;
using Serialization;
using UnityEngine;
using Utilities;
using Zenject;

namespace Gameplay.GameResources
{
    public class ResourcesController : SerializableType
    {
        public IReadOnlyDictionary<string, Resource> Resources => _resources;
        
        /// <summary>
        /// Keyed by Resource.ID; Dictionary.Add throws if two resources share an ID.
        /// </summary>
        private readonly Dictionary<string, Resource> _resources = new Dictionary<string, Resource>();

        [Inject]
        private SignalBus _signalBus;
        
        private readonly Resource.Factory _resourcesFactory;
        
        [Inject]
        public ResourcesController(Resource.Factory resourcesFactory)
        {
            _resourcesFactory = resourcesFactory;
        }
        
        private void AddResource(Resource resource)
        {
            // Subscribes before storing, so the entry is removed when the resource is destroyed.
            resource.OnResourceDestroyed += OnResourceDestroyed;
            _resources.Add(resource.ID, resource);
        }

        private void OnResourceDestroyed(Resource resource)
        {
            _resources.Remove(resource.ID);
        }
        
        public Resource Create(ResourceCrate resourceCrate, Vector3 position, bool shouldAddOffset = false, float distanceMultiplier = 1f)
        {
            Resource resource = CreateResource(resourceCrate, position, shouldAddOffset, distanceMultiplier);
            AddResource(resource);
            return resource;
        }

        /// <summary>
        /// An invalid or empty crate is logged and replaced by a zero-quantity res_ammo crate, so a
        /// resource is still created.
        /// </summary>
        private Resource CreateResource(ResourceCrate resourceCrate, Vector3 position, bool shouldAddOffset = false, float distanceMultiplier = 1f)
        {
            if (resourceCrate == null || resourceCrate.IsEmpty())
            {
                UnityEngine.Debug.LogError($"Passed invalid resource crate, when creating {resourceCrate}");
                resourceCrate = new ResourceCrate(ResourceID.res_ammo , 0);
            }
            
            Vector3 posToCheck = position;

            if (shouldAddOffset)
            {
                // The offset lies within a circle of radius distanceMultiplier on the XZ plane.
                UnityEngine.Vector2 circleOffset = UnityEngine.Random.insideUnitCircle * distanceMultiplier;
                posToCheck += new UnityEngine.Vector3(circleOffset.x, 0f, circleOffset.y);
            }

            // The bounds test uses the original position, not the offset one; outside the map the
            // offset is discarded and the original position snaps to its tile.
            if (MapEssentials.Map.Bound.Contains(position.ToVector2XZ()))
            {
                NNInfo nearest = PathfindingUtils.GetNearest(posToCheck);
                // Keeps the unsnapped position when no node is found.
                if (nearest.node != null)
                {
                    posToCheck = nearest.position;
                }
            }
            else
            {
                var tileIdByPos = ExpeditionGrid.WorldPosToTileCoordinate(position);
                posToCheck = ExpeditionGrid.TileCoordToWorldPosition(tileIdByPos, true);
            }
            
            return _resourcesFactory.Create(resourceCrate, posToCheck);
        }

        /// <summary>
        /// Drops the resource with a random offset and blocks the given group from collecting it.
        /// </summary>
        public void CreateForDrop(ResourceCrate resourceCrate, Vector3 position, Group group)
        {
            Resource resource = DropResourceToCustomPos(resourceCrate, position, true);
            if (resource)
            {
                resource.BlockCollectingFor(group);
            }
        }
        
        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            ResourcesControllerSerialized serializedObject = new ResourcesControllerSerialized();
            serializedObject.Serialize(this);
            saveSignal.SaveData.ResourcesControllerSerialized = serializedObject;
        }

        /// <summary>
        /// Rebuilds saved resources at their stored positions, with no offset and no drop signal,
        /// and restores their state before registering them.
        /// </summary>
        public override void Load()
        {
            foreach (Resource.SerializedData serializedData in SaveHandler.SaveData.ResourcesControllerSerialized.AllResources)
            {
                ResourceQuantity resourceQuantity = serializedData.ResourceQuantity;
                Resource res = CreateResource(new ResourceCrate(resourceQuantity.resourceType , resourceQuantity.value), serializedData.Position);
                res.Deserialize(serializedData);
                AddResource(res);
            }
        }

        /// <summary>
        /// The ground-drop signal carries the requested position, not the snapped one.
        /// </summary>
        public Resource DropResourceToCustomPos(ResourceCrate resourceCrate, Vector3 position, bool shouldAddOffset = false)
        {
            Resource resource = Create(resourceCrate, position, shouldAddOffset);
            if (resource)
            {
                _signalBus.Fire(new ResourceDroppedSignal(resourceCrate.ResourceID, position, ResourceDroppedSignal.DropPlaceType.Ground));
            }
            return resource;
        }

        public class ResourcesControllerSerialized : ISerializedObjectInfo<ResourcesController>
        {
            [JsonProperty]
            public List<Resource.SerializedData> AllResources { get; private set; }

            /// <summary>
            /// Snapshots every tracked resource into a fresh list, replacing any earlier one.
            /// </summary>
            public void Serialize(ResourcesController serializableType)
            {
                AllResources = new List<Resource.SerializedData>();
                foreach (KeyValuePair<string,Resource> keyValuePair in serializableType._resources)
                {
                    AllResources.Add(keyValuePair.Value.Serialize());
                }
            }
        }
    }
}
