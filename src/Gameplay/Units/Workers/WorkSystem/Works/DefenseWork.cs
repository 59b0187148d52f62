/*
 * Guard duty at a defensible tower that never completes. Each Execute call hands a carried crate
 * to the tower, redirects workers during the day to fetch what is missing or carry back surplus,
 * and lets the tower attack when someone is inside. With a non-default weapon the requirement is
 * the full ammo amount plus one weapon per assigned guard. This is kept in one reused dictionary
 * that the ResourcesDispatcher receives whenever the weapon or the guard count changes; the
 * default weapon needs nothing, so the cost is empty then.
 */
using System.Collections.Generic;
using Controllers;
using Controllers.Time;
using Gameplay.Core.EnterableSystem;
using Gameplay.GameResources;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers.WorkSystem;
using Gameplay.Units.Virtual;
using ScriptableObjectScripts.UI;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Workers.WorkSystem.Works
{
    public class DefenseWork : Work
    {
        readonly DefenseData _defenseData;
        /// <summary>
        /// Reused cost instance; GetCost clears and refills it, and UpdateCost only rewrites the
        /// weapon entry.
        /// </summary>
        readonly Dictionary<ResourceID, int> _costDictionary = new();
        readonly ResourcesDispatcher _resourcesDispatcher;
        readonly StockroomsController _stockroomsController;
        readonly TimeController _timeController;
        readonly ResourcesController _resourcesController;

        public readonly IDefensible Defensible;
        /// <summary>
        /// Equals the number of assigned guards, one weapon each; set by SetNeedWeaponCount.
        /// </summary>
        int _needWeaponCount;

        
        public override IEnumerable<Vector3> GetWorkPositions(Character worker)
        {
            // A single position at the defensible's transform.
            yield return new Vector3(
                Defensible.DefensibleTransform.position.x,
                Defensible.DefensibleTransform.position.y,
                Defensible.DefensibleTransform.position.z);
        }

        public override Transform GetRelatedTransform()
        {
            return Defensible.DefensibleTransform;
        }

        public override Vector3 GetPosition()
        {
            return GetRelatedTransform().position;
        }

        public override IEnterable Enterable { get; }
        public override bool IgnoreCooldown => true;
        public override Employment EmploymentType() => Employment.prof_guard;
        private Dictionary<ResourceID, int> GetCost()
        {
            _costDictionary.Clear();
            
            // An empty cost under the default weapon means nothing is fetched or kept for it.
            if (!Defensible.DefenceModule.IsSelectedDefaultWeapon)
            {
                _costDictionary.Add(ResourceID.res_ammo, _defenseData.MaxAmmo);
                _costDictionary.Add(Defensible.DefenceModule.SelectedWeapon.ResourceType, _needWeaponCount);
            }

            return _costDictionary;
        }

        private void UpdateCost()
        {
            if (!Defensible.DefenceModule.IsSelectedDefaultWeapon)
            {
                // Only the weapon count changes; the ammo entry keeps MaxAmmo.
                _costDictionary[Defensible.DefenceModule.SelectedWeapon.ResourceType] = _needWeaponCount;
            }
        }
        
        public DefenseWork(IDefensible defensible, IEnterable enterable, DefenseData defenseData, 
            StockroomsController stockroomsController, SignalBus signalBus, ResourcesController resourcesController) : base(defensible.CountMaxDefenceWorkersFromDraft(), signalBus)
        {
            _defenseData = defenseData;
            Defensible = defensible;
            Enterable = enterable;
            _stockroomsController = stockroomsController;
            // Built while _needWeaponCount is still zero; the count is filled in as guards are
            // added.
            _resourcesDispatcher = new ResourcesDispatcher(GetCost(), Defensible.ResContainer, _stockroomsController);
            _resourcesController = resourcesController;
            // The subscription plus the immediate call ties the dispatcher's cost to the currently
            // selected weapon.
            Defensible.DefenceModule.OnWeaponChanged += HandleWeaponChanged;
            HandleWeaponChanged();
        }

        ~DefenseWork()
        {
            Defensible.DefenceModule.OnWeaponChanged -= HandleWeaponChanged;
        }

        private void HandleWeaponChanged()
        {
            _resourcesDispatcher.SetCost(GetCost());
        }

        /// <summary>
        /// Guard duty is open at every hour; night only changes fetching, not whether the work is
        /// available.
        /// </summary>
        public override bool IsWorkHour()
        {
            return true;
        }
        
        private void OrderToBringResources(Character worker)
        {
            ResourceID neededResource = _resourcesDispatcher.GetNeededResourceID(1);
            
            // A worker the dispatcher already counts as properly assigned keeps its order.
            if (_resourcesDispatcher.IsProperResourceAssignedToWorker(worker))
                return;
            
            worker.ResourceInHandModule.SetNeededResourceType(neededResource);
        }
        
        private void CancelOrderToBringResources(Character worker)
        {
            // Clears the fetch order so guards stop hauling at night.
            worker.ResourceInHandModule.SetNeededResourceType(ResourceID.None);
        }

        public override void CustomUpdate()
        {
            base.CustomUpdate();

            foreach (var worker in Workers)
            {
                if (TimeController.IsNight())
                    CancelOrderToBringResources(worker);
                else
                    OrderToBringResources(worker);
            }
        }

        public override WorkStatus Execute(Character worker)
        {
            // AddCrate is tried only with a non-default weapon and a carried resource, and the
            // carried object is destroyed only when the container accepted its crate.
            if(!Defensible.DefenceModule.IsSelectedDefaultWeapon &&
               worker.ResourceInHandModule.HaveResource() && 
               Defensible.ResContainer.AddCrate(worker.ResourceInHandModule.Resource.ResourceCrate))
            {
                worker.ResourceInHandModule.Resource.Destroy(Resource.DestroyReason.GivenToDefenseWork);
            }
            
            // During the day, unlike OrderToBringResources, the order is overwritten whether or
            // not the worker already holds a fitting assignment.
            if (!TimeController.IsNight())
            {
                var neededResource = _resourcesDispatcher.GetNeededResourceID(1);
                worker.ResourceInHandModule.SetNeededResourceType(neededResource);

                // A guard handed a surplus crate spends this tick on it instead of attacking.
                if (ReturnUnusedResource(worker))
                    return WorkStatus.InProgress;
            }
            
            // Attacks need at least one character inside the tower.
            if (HasWorkersInTower())
            {
                if (Defensible != null)
                {
                    Defensible.DefenceModule.TryToAttack(worker);
                }
                else
                    Debug.LogWarning("Structure is null, but Defensible work still try to access it");
            }

            return WorkStatus.InProgress;
        }

        /// <summary>
        /// Gives an empty-handed worker one crate that IsNeeded rejects, removing it from the
        /// container; at most one per call.
        /// </summary>
        bool ReturnUnusedResource(Character worker)
        {
            if (!Defensible.ResContainer.HasResources)
                return false;

            foreach (var resource in Defensible.ResContainer.Resources)
                if (!IsNeeded(resource.Key) && resource.Key != ResourceID.None && !worker.ResourceInHandModule.HaveResource() && Defensible.ResContainer.RemoveCrate(resource.Key, out ResourceCrate crate))
                {
                    worker.ResourceInHandModule.AssignResource(_resourcesController.Create(crate, Vector3.zero, false));
                    return true;
                }
            return false;
        }

        public override bool NeedResource(ResourceID resourceID)
        {
            return IsNeeded(resourceID);
        }

        public override bool AddWorker(Character worker)
        {
            if (base.AddWorker(worker))
            {
                // The dispatcher learns of the guard before the weapon count, and with it the
                // cost, grows by one.
                _resourcesDispatcher.AssignWorker(worker);
                SetNeedWeaponCount();
                return true;
            }

            return false;
        }

        protected override void RemoveWorker(int i)
        {
            // Unassigned first, while Workers[i] still refers to the leaving guard; the count is
            // then taken after removal.
            _resourcesDispatcher.UnassignWorker(Workers[i]);
            base.RemoveWorker(i);
            SetNeedWeaponCount();
        }
        
        private void SetNeedWeaponCount()
        {
            _needWeaponCount = Workers.Count;
            UpdateCost();
            _resourcesDispatcher.SetCost(_costDictionary);
        }
        
        /// <summary>
        /// Ammo is reported only when the tower has none and none is stored or carried. The weapon
        /// is reported when stored, carried and tower stock together fall short of one per guard,
        /// e.g. 3 guards with 1 stored, 0 carried and 1 in the tower gives 2 &lt; 3.
        /// </summary>
        public override ResourceID GetNeedResource()
        {
            if (Defensible.ResContainer.Resources[ResourceID.res_ammo] == 0 && !Defensible.DefenceModule.IsSelectedDefaultWeapon)
            {
                var storageAmount = _stockroomsController.GetResourceQuantity(ResourceID.res_ammo);
                var inHandAmmoAmount = _resourcesDispatcher.GetWorkersResourceQuantity(ResourceID.res_ammo);
            
                if (storageAmount + inHandAmmoAmount <= 0)
                {
                    return ResourceID.res_ammo;
                }
            }

            if (Defensible.DefenceModule.SelectedWeapon != null && !Defensible.DefenceModule.IsSelectedDefaultWeapon)
            {
                var weaponType = Defensible.DefenceModule.SelectedWeapon.ResourceType;
                var storageAmount = _stockroomsController.GetResourceQuantity(weaponType);
                var inHandWeaponAmount = _resourcesDispatcher.GetWorkersResourceQuantity(weaponType);
                var structureContainerAmount = Defensible.ResContainer.Resources[weaponType];
            
                if (storageAmount + inHandWeaponAmount + structureContainerAmount < _needWeaponCount)
                {
                    return weaponType;
                }
            }
            
            return ResourceID.None;
        }

        bool IsNeeded(ResourceID resourceID)
        {
            if (Defensible.DefenceModule.IsSelectedDefaultWeapon)
            {
                return false;
            }

            if (resourceID == ResourceID.res_ammo)
            {
                // Uses <=, so ammo stays needed at exactly MaxAmmo: with MaxAmmo 10 and 10 in the
                // tower ammo still counts as needed, and only an 11th crate would be handed back.
                return Defensible.ResContainer.Resources[ResourceID.res_ammo] <= _defenseData.MaxAmmo;
            }
            
            if (Defensible.DefenceModule.SelectedWeapon.ResourceType == resourceID)
            {
                var type = Defensible.DefenceModule.SelectedWeapon.ResourceType;
                // Same <= rule: with 3 guards, 3 weapons in the tower still count as needed, so a
                // fourth is not handed back.
                return Defensible.ResContainer.Resources[type] <= _needWeaponCount;
            }

            // Any other resource counts as surplus, and ReturnUnusedResource hands it back.
            return false;
        }

        bool HasWorkersInTower()
        {
            return Defensible.CharactersInside.Count >= 1;
        }
        
        public class Factory : PlaceholderFactory<IDefensible, IEnterable, DefenseData, DefenseWork>
        {
                
        }
    }
}
