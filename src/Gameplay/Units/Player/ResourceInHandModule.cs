/*
 * Tracks one resource a character targets on the ground and one it carries, and moves crates
 * between the hand and resource containers. A ground target is set with SetResourceToPickUp and
 * walked to with MoveToResourceOnGround. Picking it up goes through AssignResource, which parents
 * the resource under the box holder. For a needed resource type, the module picks a stockroom and
 * moves there, and GetNeededResourcesFromStockroom pulls a crate once the character is inside. The
 * OnResourceDestroyed handlers on the target and on the carried resource clear the matching
 * reference when that object is destroyed.
 */
using System.Collections.Generic;
using Controllers;
using DG.Tweening;
using Gameplay.Buildings;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class ResourceInHandModule : MonoBehaviour
    {
        [SerializeField] private Transform boxHolderTransform;
        [SerializeField] private Character _character;

        /// <summary>
        /// ResourceID.None means nothing is required: FindNearestStockroomWithResource does nothing
        /// and GetNeededResourcesFromStockroom reports success.
        /// </summary>
        private ResourceID _neededResourceType;

        private StockroomsController _stockroomsController;
        private ResourcesController _resourcesController;

        /// <summary>
        /// Built in Awake from the serialized character, so it exists only after Awake has run.
        /// </summary>
        private ReturnResourceStockroomProvider _returnResourceStockroomProvider;

        public Resource ResourceToPickUp { get; private set; }
        public Resource Resource { get; private set; }
        public bool HaveResourceToPickUp => ResourceToPickUp != null;
        /// <summary>
        /// Cached destination for the needed type. SetNeededResourceType clears it, and
        /// MoveToNearestStockroomWithResource checks it again before each use.
        /// </summary>
        public Building StockroomWithResourcesNeeded { get; private set; }


        public ResourceID NeededResourceType => _neededResourceType;

        private void Awake()
        {
            _returnResourceStockroomProvider = new ReturnResourceStockroomProvider(_character);
        }

        /// <summary>
        /// Zenject injection method; the two controllers stay null until it runs.
        /// </summary>
        [Inject]
        public void Constructor(StockroomsController stockroomsController, ResourcesController resourcesController)
        {
            _stockroomsController = stockroomsController;
            _resourcesController = resourcesController;
        }

        #region Resources to pick up


        public void MoveToResourceOnGround()
        {
            if (HaveResourceToPickUp)
            {
                _character.Movement.MoveTo(ResourceToPickUp.transform.position);
            }
        }

        /// <summary>
        /// The previous target is always released first, so at most one resource carries this
        /// character as TargetingCharacter and the handler is subscribed once. Passing null only
        /// clears the target.
        /// </summary>
        public void SetResourceToPickUp(Resource resource)
        {
            ClearResourcesToPick();
            if (resource == null)
            {
                return;
            }
            resource.TargetingCharacter = _character;
            ResourceToPickUp = resource;
            // ClearResourcesToPick removes this subscription, including when the handler itself
            // runs on destruction.
            ResourceToPickUp.OnResourceDestroyed += OnResourcesToPickUpDestroyed;
        }

        private void ClearResourcesToPick()
        {
            if (HaveResourceToPickUp)
            {
                ResourceToPickUp.TargetingCharacter = null;
                ResourceToPickUp.OnResourceDestroyed -= OnResourcesToPickUpDestroyed;
            }

            ResourceToPickUp = null;
        }

        private void OnResourcesToPickUpDestroyed(Resource resource)
        {
            ClearResourcesToPick();
        }

        #endregion

        #region Resource in hand

        /// <summary>
        /// A resource that is being destroyed counts as not held.
        /// </summary>
        public bool HaveResource()
        {
            return Resource != null && !Resource.IsDestroying;
        }

        public bool HaveResource(ResourceID resourceID)
        {
            return HaveResource() && Resource.ResourceCrate.ResourceID == resourceID;
        }

        public void PickUpResource()
        {
            if (HaveResourceToPickUp)
            {
                PickUpResource(ResourceToPickUp);
            }
        }

        /// <summary>
        /// The guard checks that some ground target exists, not that it is the resource passed in.
        /// </summary>
        public void PickUpResource(Resource resource)
        {
            if (!HaveResourceToPickUp)
            {
                Debug.LogWarning("Worker don't have resource to pick up");
                return;
            }

            AssignResource(resource);
        }

        /// <summary>
        /// For non-workers, ItemsContainer.TryTakeFromResource is tried first. If it succeeds, the
        /// resource is not held in hand and nothing else changes.
        /// </summary>
        public void AssignResource(Resource resource)
        {
            if (!_character.IsWorker)
            {
                if (_character.ItemsContainer.TryTakeFromResource(resource))
                {
                    return;
                }
            }
            
            // Drops the current resource first, so its destroy handler is removed and Drop runs
            // before the reference is overwritten.
            DropResource();
            Resource = resource;
            Resource.OnResourceDestroyed += OnResourceInHandDestroyed;
            _character.AnimationController.HaveBox(true);

            Transform resourceTransform = Resource.transform;
            // The resource is snapped to the holder at zero local offset and identity rotation
            // before Resource.PickUp is called.
            resourceTransform.SetParent(boxHolderTransform);
            resourceTransform.localPosition = Vector3.zero;
            resourceTransform.localRotation = Quaternion.identity;
            Resource.PickUp(_character);
        }

        private void OnResourceInHandDestroyed(Resource resource)
        {
            // Only clears state when the event comes from the resource currently held, so an event
            // from an earlier resource leaves the new one in place.
            if (Resource != null && Resource == resource)
            {
                ClearResourceData();
            }
        }

        /// <summary>
        /// Does nothing when the hand is empty or the held resource is already being destroyed.
        /// </summary>
        public void DropResource()
        {
            if (!HaveResource())
            {
                return;
            }

            Resource.OnResourceDestroyed -= OnResourceInHandDestroyed;
            Resource.Drop();
            ClearResourceData();
        }

        private void ClearResourceData()
        {
            Resource = null;
            _character.AnimationController.HaveBox(false);
        }

        #endregion

        #region resource required

        /// <summary>
        /// First drops the cached stockroom if it no longer has the needed type, then searches for
        /// a new one if none is cached, and moves only if a stockroom was found.
        /// </summary>
        public void MoveToNearestStockroomWithResource()
        {
            if (StockroomWithResourcesNeeded != null && !StockroomWithResourcesNeeded.ResourcesContainer.HasResource(_neededResourceType))
            {
                StockroomWithResourcesNeeded = null;
            }

            if (StockroomWithResourcesNeeded == null)
            {
                FindNearestStockroomWithResource();
            }

            if (StockroomWithResourcesNeeded != null)
            {
                _character.Movement.MoveTo(StockroomWithResourcesNeeded);
            }
        }

        private void FindNearestStockroomWithResource()
        {
            if (_neededResourceType == ResourceID.None)
            {
                return;
            }

            // The global container only decides whether any stockroom holds the type; the building
            // is then chosen by position alone, through GetNearestStockroom.
            StockroomWithResourcesNeeded = _stockroomsController.Container.HasResource(_neededResourceType)
                ? _stockroomsController.GetNearestStockroom(_character.Movement.Position)
                : null;
        }

        public void SetNeededResourceType(ResourceID resourceID)
        {
            _neededResourceType = resourceID;
            StockroomWithResourcesNeeded = null;
        }

        /// <summary>
        /// Returns true when nothing is needed and false while the character is not inside the
        /// cached stockroom. Otherwise it returns the result of GetResourceFrom.
        /// </summary>
        public bool GetNeededResourcesFromStockroom()
        {
            if (_neededResourceType == ResourceID.None)
            {
                return true;
            }

            if (!_character.IsInside(StockroomWithResourcesNeeded))
            {
                return false;
            }

            return GetResourceFrom(StockroomWithResourcesNeeded.ResourcesContainer, _neededResourceType);
        }

        /// <summary>
        /// returns true if resource in hand
        /// </summary>
        public bool GetResourceFrom(ResourcesContainer resourcesContainer, ResourceID resourceID)
        {
            // The crate is removed from the container before whatever is in hand is handed back.
            if (!resourcesContainer.RemoveCrate(resourceID, out ResourceCrate resourceCrate))
            {
                return false;
            }

            // Any resource already held goes back into the same container so the hand is free. If
            // the container refuses it, it is dropped on the ground instead.
            if (!ReturnResourceTo(resourcesContainer))
            {
                Debug.LogError("Can't return resource");
                DropResource();
            }

            // Created at the origin; AssignResource then parents it to the box holder.
            Resource resource = CreateResource(resourceCrate);
            if (resource == null)
            {
                return false;
            }

            AssignResource(resource);

            return true;
        }

        public Resource CreateResource(ResourceCrate resourceCrate)
        {
            return _resourcesController.Create(resourceCrate, Vector3.zero);
        }

        /// <summary>
        /// While save data is loading, an existing resource with the saved ID is reused. Otherwise
        /// a new crate is built from the saved type and quantity.
        /// </summary>
        public void LoadResource(Resource.SerializedData resourceData)
        {
            if (resourceData == null)
            {
                return;
            }

            Resource resource = null;
            if (SaveHandler.LoadingData)
            {
                _resourcesController.Resources.TryGetValue(resourceData.ID, out resource);
            }
            
            if (resource == null)
            {
                resource = CreateResource(new ResourceCrate(resourceData.ResourceQuantity.resourceType, resourceData.ResourceQuantity.value));
            }
            AssignResource(resource);
        }

        /// <summary>
        /// returns true if done
        /// </summary>
        public bool ReturnResourceToStockroom()
        {
            return ReturnResourceTo(_stockroomsController.Container);
        }

        /// <summary>
        /// returns true if done
        /// </summary>
        public bool ReturnResourceTo(ResourcesContainer resourcesContainer)
        {
            // An empty hand counts as done.
            if (!HaveResource())
            {
                return true;
            }

            if (!resourcesContainer.AddCrate(Resource.ResourceCrate))
            {
                Debug.Log("Can't add resource");
                return false;
            }

            // The resource is destroyed only after the container has accepted its crate.
            Resource.Destroy(Resource.DestroyReason.ReturnedToResourceContainer);
            return true;
        }

        /// <summary>
        /// Counts members that target or hold a resource, plus crates already in the group
        /// container, and compares that with capacity. Example: capacity 5, two busy members and 3
        /// crates gives 5, so this returns false.
        /// </summary>
        public bool CanPickUpResourceForGroupContainer()
        {
            if (HaveResource())
            {
                return false;
            }

            if (_character.Group == null)
            {
                return false;
            }

            int resEnCount = 0;
            foreach (Character character in _character.Group.Characters)
            {
                if (character.ResourceInHandModule.HaveResourceToPickUp || character.ResourceInHandModule.HaveResource())
                {
                    resEnCount++;
                }
            }

            resEnCount += _character.Group.ResourcesContainer.GetCratesCount();
            if (resEnCount >= _character.Group.ResourcesContainer.Capacity)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Below capacity, returns the first type with a positive amount in source. At or above
        /// capacity, it only returns a type whose group amount is not a whole number. Example: a
        /// group amount of 2.5 gives 2.5 % 1 = 0.5, so that type qualifies if source has some.
        /// </summary>
        public ResourceID ChooseResourceForGroupContainer(ResourcesContainer source)
        {
            if (HaveResource())
            {
                return ResourceID.None;
            }

            if (_character.Group == null)
            {
                return ResourceID.None;
            }

            int resEnCount = 0;
            foreach (Character character in _character.Group.Characters)
            {
                if (character.ResourceInHandModule.HaveResourceToPickUp || character.ResourceInHandModule.HaveResource())
                {
                    resEnCount++;
                }
            }

            resEnCount += _character.Group.ResourcesContainer.GetCratesCount();
            if (resEnCount < _character.Group.ResourcesContainer.Capacity)
            {
                foreach (KeyValuePair<ResourceID, float> pair in source.Resources)
                {
                    if (pair.Value > 0f)
                    {
                        return pair.Key;
                    }
                }

                return ResourceID.None;
            }

            foreach (KeyValuePair<ResourceID, float> pair in source.Resources)
            {
                if (pair.Value > 0f && _character.Group.ResourcesContainer.HasResource(pair.Key) && _character.Group.ResourcesContainer.Resources[pair.Key] % 1f > 0f)
                {
                    return pair.Key;
                }
            }

            return ResourceID.None;
        }

        /// <summary>
        /// Checks Resource against null directly, not through HaveResource, so a held resource that
        /// is being destroyed still counts when its type matches.
        /// </summary>
        public bool NeedResourceFromBase()
        {
            return _neededResourceType != ResourceID.None && (Resource == null || Resource.ResourceCrate.ResourceID != _neededResourceType);
        }

        private void ReturnResourceToBuilding(Building stockroom)
        {
            // A finished building must have a draft that is both a storage module and a stockroom;
            // an unfinished building qualifies only while IsAdapting.
            bool isAdaptingBuilding = stockroom.IsDone
                ? stockroom.Draft.HasStorageModule && stockroom.Draft.IsStockroom
                : stockroom.IsAdapting;

            if (isAdaptingBuilding && HaveResource() && stockroom.ResourcesContainer.AddCrate(Resource.ResourceCrate))
            {
                // The need is cleared only after the building's container has accepted the crate.
                SetNeededResourceType(ResourceID.None);
                Resource.Destroy(Resource.DestroyReason.ReturnedToBuilding);
            }
        }

        #endregion

        public bool DoesAnyStockroomHasFreeSpace()
        {
            return _character.HasStockroomSpaceForCrate();
        }

        /// <summary>
        /// Characters in a group of another fraction are skipped. Characters with no group go
        /// ahead.
        /// </summary>
        public void EnteredEnterable(IEnterable enterable)
        {
            if (_character.Group != null && _character.Group.Fraction != Fraction.Player)
            {
                return;
            }
            Building building = enterable as Building;
            if (building != null)
            {
                ReturnResourceToBuilding(building);
            }
        }

        public Building GetStockroomWithFreeSpace()
        {
            return _returnResourceStockroomProvider.Get();
        }

        /// <summary>
        /// Caches the nearest stockroom with free space, keyed to the resource in hand when it was
        /// looked up.
        /// </summary>
        private class ReturnResourceStockroomProvider
        {
            private readonly Character _character;

            private Resource _forResource;
            private Building _stockroom;
            
            public ReturnResourceStockroomProvider(Character character)
            {
                _character = character;
            }

            public Building Get()
            {
                // The cached building is reused only while it still exists (Unity object
                // truthiness), the held resource is the same object, and the building is still a
                // stockroom. Otherwise the lookup runs again.
                if (_stockroom && _forResource == _character.ResourceInHandModule.Resource && _stockroom.IsStockroom())
                {
                    return _stockroom;
                }

                _forResource = _character.ResourceInHandModule.Resource;
                _stockroom = _character.GetNearestStockroomWithFreeSpace();
                return _stockroom;
            }
        }
    }
}
