/*
 * Runs gathering from an object on the map in two stages. First, each Execute call adds the
 * worker's execute delta to the gathering time. Once that time passes the time to gather, one
 * resource object per unit of drop quantity is spawned near the work position. Workers are then
 * sent to pick those up, and each destroyed resource lowers the profit and the worker cap until
 * none are left and the work is done. Progress gives each stage half, and Save and Load carry the
 * gathering time, position and spawned resources across a save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Core;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using JetBrains.Annotations;
using ScriptableObjectScripts.UI;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    [UsedImplicitly]
    public class GatherResourcesWork : Work
    {
        public event Action OnGatheringDone;

        [CanBeNull] public GatherableObject GatherableObject;

        /// <summary>
        /// Total units spawned once gathering ends; the denominator for the pick-up half of
        /// Progress.
        /// </summary>
        private int _allResourcesCount;
        private readonly Data _data;
        private readonly List<Resource> _resources = new List<Resource>();
        private readonly ResourcesController _resourcesController;
        private readonly Dictionary<ResourceID, int> _resourcesToDrop = new Dictionary<ResourceID, int>();
        private Vector3 _position;
        /// <summary>
        /// Set once resources exist; from then on Execute stops adding gathering time.
        /// </summary>
        private bool _resourcesCreated;
        private float _timeGathering;
        private float _timeToGather;

        public GatherResourcesWork(Data data, ResourcesController resourcesController, SignalBus signalBus) : base(
            data.MaxWorkers, signalBus)
        {
            _resourcesController = resourcesController;
            _data = data;

            AssignTimeAndProfitToGatherScale();
        }

        /// <summary>
        /// Scales the data's time and quantities, then rebuilds profit and progress. Each quantity
        /// is rounded up: 3 with a multiplier of 1.5 gives 5.
        /// </summary>
        public void AssignTimeAndProfitToGatherScale(float quantityMultiplier = 1, float timeToGatherMultiplier = 1)
        {
            _timeToGather = _data.TimeToGather * timeToGatherMultiplier;

            _resourcesToDrop.Clear();

            foreach (var resource in _data.ResourceToDrop)
            {
                // Each ResourceID may appear only once in the data, since Dictionary.Add throws on
                // a duplicate key.
                _resourcesToDrop.Add(resource.ResourceID,
                    Mathf.CeilToInt(resource.Quantity *
                                    quantityMultiplier)); 
            }

            _allResourcesCount = 0;

            foreach ((_, int amount) in _resourcesToDrop)
            {
                _allResourcesCount += amount;
            }

            SetDefaultProfit();
            UpdateProgress();
        }

        /// <summary>
        /// A strict comparison, matching the check in Execute.
        /// </summary>
        public bool IsGatheringDone => _timeGathering > _timeToGather;
        /// <summary>
        /// Throws if the drop table is empty, since First needs at least one entry.
        /// </summary>
        public ResourceID ResourceToDrop => _resourcesToDrop.First().Key;
        public override IEnterable Enterable => null;

        public override Employment EmploymentType()
        {
            return Employment.prof_scavenger;
        }

        /// <summary>
        /// Until this runs or Load sets it, GetPosition returns the default zero vector.
        /// </summary>
        public void Initialize(GatherableObject gatherableObject)
        {
            GatherableObject = gatherableObject;
            UpdatePosition();
        }

        private void SetDefaultProfit()
        {
            ClearProfit();

            foreach (var resource in _resourcesToDrop)
            {
                AddProfit(resource.Key, resource.Value);
            }
        }

        public override WorkStatus Execute(Character worker)
        {
            if (IsDone)
            {
                return WorkStatus.Completed;
            }

            // Runs before the created check, so after spawning, every tick only hands out pick-up
            // targets.
            OrderToPickUpResource(worker);

            if (_resourcesCreated)
            {
                return WorkStatus.InProgress;
            }

            if (GatherableObject != null)
            {
                GatherableObject.EnableGatherAnimation(worker);
            }

            _timeGathering += worker.WorkModule.DeltaTimeExecute;
            UpdateProgress();
            
            // Gathering ends on the first tick the time goes past the limit, and resources spawn
            // on that same tick.
            if (_timeGathering > _timeToGather && !_resourcesCreated)
            {
                GatheringDone(true);
            }

            return WorkStatus.InProgress;
        }

        /// <summary>
        /// With false, only OnGatheringDone is raised; no resources are made and _resourcesCreated
        /// stays unset.
        /// </summary>
        public void GatheringDone(bool instantiateResources)
        {
            OnGatheringDone?.Invoke();

            if (instantiateResources)
            {
                InstantiateResources();
            }
        }

        private void OrderToPickUpResource(Character worker)
        {
            // Does nothing while the worker holds a resource or is fetching one.
            if (worker.ResourceInHandModule.HaveResource() || worker.ResourceInHandModule.HaveResourceToPickUp)
            {
                return;
            }

            // Picks the nearest resource that can be picked up, by squared distance, and stops the
            // worker's gather animation on the object.
            var sortedResources = _resources.OrderBy(w => (w.transform.position - worker.Position).sqrMagnitude);

            foreach (var resource in sortedResources)
            {
                if (resource.CanBePickedUp)
                {
                    if (GatherableObject != null)
                    {
                        GatherableObject.DisableGatherAnimation(worker);
                    }

                    worker.ResourceInHandModule.SetResourceToPickUp(resource);
                    return;
                }
            }
        }

        private void InstantiateResources()
        {
            foreach (var resource in _resourcesToDrop)
            {
                for (int i = 0; i < resource.Value; i++)
                {
                    InstantiateResource(resource.Key);
                }
            }

            _resourcesCreated = true;
        }

        private void InstantiateResource(ResourceID resourceID)
        {
            // Scatters each single-unit crate within 2 units of the work position on the
            // horizontal plane, since the random point's y is zeroed before scaling.
            Vector3 position = GetPosition() + UnityEngine.Random.insideUnitSphere.SetY(0) * 2f;
            InstantiateResource(position, new ResourceCrate(resourceID, 1));
        }

        private void InstantiateResource(Vector3 position, ResourceCrate resourceCrate)
        {
            Resource resource = _resourcesController.Create(resourceCrate, position, false);
            AddResource(resource);
        }

        private void AddResource(Resource resource)
        {
            // AllowCollectingResourcesByGroups clears this flag again. Only destruction is
            // tracked, not dropping.
            resource.IsPartOfAreaWork = true;
            resource.OnResourceDestroyed += OnResourceDestroyed;
            _resources.Add(resource);
        }

        private void OnResourceDestroyed(Resource resource)
        {
            _resources.Remove(resource);
            RemoveProfit(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity);
            UpdateProgress();
            
            // The last resource gone finishes the work; otherwise the worker cap follows the
            // remaining count.
            if (_resources.Count == 0)
            {
                SetDoneState(true);
            }
            else
            {
                UpdateMaxWorkers();
            }
        }

        /// <summary>
        /// Only lowers the cap, and only after spawning: with 3 resources left, a cap of 5 becomes
        /// 3, and a cap of 2 stays.
        /// </summary>
        private void UpdateMaxWorkers()
        {
            if (_resourcesCreated)
            {
                if (MaxWorkers > _resources.Count)
                {
                    MaxWorkers = _resources.Count;
                }
            }
        }

        private void UpdateProgress()
        {
            // Gathering time fills the first half and collected resources the second. Time 3 of 6
            // gives 0.25; with time at the limit and 4 of 10 resources left, it gives 0.5 + 0.3 =
            // 0.8.
            Progress = _timeGathering / _timeToGather * 0.5f;

            if (_resourcesCreated)
            {
                Progress += (1 - (float) _resources.Count / _allResourcesCount) * 0.5f;
            }
        }

        protected override void RemoveWorker(int i)
        {
            // Stops the leaving worker's gather animation before the base class removes it.
            if (GatherableObject != null)
            {
                GatherableObject.DisableGatherAnimation(Workers[i]);
            }

            base.RemoveWorker(i);
        }

        public override ResourceID GetNeedResource()
        {
            return ResourceID.None;
        }

        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            // First yields a resource that can be picked up, if there is one.
            var resource = GetAvailableResource();
            
            if (resource != null)
            {
                yield return resource.transform.position;
            }

            var randomPosition2D = (Vector3)worker.GetRandom().NextFloat3Direction();
            // The fallback is the worker's own position after gathering or without an object.
            // Otherwise it is the stored position shifted on x and z by a random direction from
            // the worker's random source.
            yield return IsGatheringDone || GatherableObject == null
                ? worker.Position
                : new Vector3(_position.x + randomPosition2D.x, _position.y, _position.z + randomPosition2D.z);
        }

        [CanBeNull]
        private Resource GetAvailableResource()
        {
            for (var i = 0; i < _resources.Count; i++)
            {
                var resource = _resources[i];
            
                if (resource.CanBePickedUp)
                {
                    return resource;
                }
            }

            return null;
        }

        [CanBeNull]
        public override Transform GetRelatedTransform()
        {
            if (GatherableObject == null)
            {
                return null;
            }

            return GatherableObject.transform;
        }

        public override Vector3 GetPosition()
        {
            return _position;
        }

        public void UpdatePosition()
        {
            var transform = GetRelatedTransform();

            // Keeps the last position when there is no object.
            if (transform == null)
            {
                return;
            }

            _position = transform.position;
        }

        public void AllowCollectingResourcesByGroups()
        {
            foreach (var resource in _resources)
            {
                resource.IsPartOfAreaWork = false;
            }
        }

        public SerializedData Save()
        {
            // ObjectId is -1 when no object is set, and each resource is stored through its own
            // Serialize.
            var data = new SerializedData
            {
                Data = _data,
                Position = _position,
                ObjectId = GatherableObject == null ? -1 : GatherableObject.Id,
                TimeGathering = _timeGathering,
                Resources = new Resource.SerializedData[_resources.Count]
            };

            for (var i = 0; i < _resources.Count; i++)
            {
                data.Resources[i] = _resources[i].Serialize();
            }

            return data;
        }

        public void Load(SerializedData data)
        {
            _position = data.Position;
            _timeGathering = data.TimeGathering;

            int length = data.Resources.Length;

            // Rebinds saved resources by ID to objects the ResourcesController already holds;
            // missing ones are logged and skipped.
            for (int i = 0; i < data.Resources.Length; i++)
            {
                if (_resourcesController.Resources.TryGetValue(data.Resources[i].ID, out Resource resource))
                {
                    AddResource(resource);
                }
                else
                {
                    Debug.LogError("Couldn't load resource from save, probably corrupted save");
                    length--;
                }
            }

            // The spawned stage counts as reached only if at least one saved resource was found.
            if (length > 0)
            {
                _resourcesCreated = true;
            }

            // Profit is rebuilt from the found resources, or from the drop table if none were
            // found, then progress and the worker cap follow.
            ClearProfit();

            if (_resources.Count > 0)
            {
                foreach (Resource resource in _resources)
                {
                    AddProfit(resource.ResourceCrate.ResourceID, resource.ResourceCrate.Quantity);
                }
            }
            else
            {
                SetDefaultProfit();
            }

            UpdateProgress();
            UpdateMaxWorkers();
        }

        public void MarkDone()
        {
            SetDoneState(true);
        }

        [Serializable]
        public struct Data
        {
            public int MaxWorkers;
            public float TimeToGather;
            public ResourceAmount[] ResourceToDrop;
        }

        [Serializable]
        public struct SerializedData
        {
            public Data Data;
            public Vector3 Position;
            public long ObjectId;
            public float TimeGathering;
            public Resource.SerializedData[] Resources;
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<Data, GatherResourcesWork>
        {
        }
    }
}
