/*
 * Wraps a single-slot fuel ResourceCrate, translating between outside fuel amounts and the crate's
 * compressed scale. It forwards the crate's change event, raises OnFuelEmpty when subtraction
 * empties the tank, and takes fuel dragged in from another container up to the free space. Dispose
 * detaches the forwarding handler from the crate.
 */
using System;
using System.Collections.Generic;
using Controllers.Dragging.Strategies;
using Gameplay.GameResources;
using UnityEngine;

namespace Gameplay.Vehicles
{
    public class VehicleFuel : IDisposable, IEffectGainer
    {
        /// <summary>
        /// Outside amounts are divided by this factor going into the crate and multiplied by it
        /// coming out.
        /// </summary>
        private const float CompressFactor = 1000f;
        public event Action OnChangeQuantity;
        public event Action OnFuelEmpty;

        public readonly ResourceCrate FuelTank;

        public bool IsEmpty => FuelTank.IsEmpty();

        public bool IsFull => FuelTank.Quantity >= FuelTank.MaxQuantity;

        public float FuelQuantity => FuelTank.Quantity * ResourceID.res_fuel.GetTrueMaxQuantity() * CompressFactor;

        public float FuelCapacity => FuelTank.MaxQuantity * ResourceID.res_fuel.GetTrueMaxQuantity() * CompressFactor;

        public VehicleFuel(float fuelTankCapacity)
        {
            FuelTank = new ResourceCrate(ResourceID.res_fuel, 1);
            FuelTank.OnChangeQuantity += InvokeChangeQuantity;
            // Chosen so FuelCapacity maps back to the given capacity: with capacity 60 and a true
            // max of T, the crate max is 60 / (1000 × T), and FuelCapacity = that × T × 1000 = 60.
            FuelTank.SetMaxQuantity(fuelTankCapacity / (CompressFactor * ResourceID.res_fuel.GetTrueMaxQuantity()));
        }

        public void DrawInitialQuantity()
        {
            // Starts the tank at a random level between empty and full.
            AddFuel(UnityEngine.Random.Range(0, FuelCapacity));
        }

        public void SubtractFuel(float quantity, bool invokeOnEmpty = true)
        {
            // The early return makes OnFuelEmpty fire only on the step from non-empty to empty,
            // not on every later subtraction.
            if (FuelTank.IsEmpty())
                return;
            FuelTank.SubtractTrueQuantity(quantity / CompressFactor);
            if (FuelTank.IsEmpty() && invokeOnEmpty)
            {
                OnFuelEmpty?.Invoke();
            }
        }

        public void AddFuel(float quantity)
        {
            FuelTank.AddTrueQuantity(quantity / CompressFactor);
        }

        public void Dispose()
        {
            FuelTank.OnChangeQuantity -= InvokeChangeQuantity;
        }

        private void InvokeChangeQuantity()
        {
            OnChangeQuantity?.Invoke();
        }

        public void GainEffectFrom(ResourceID resourceID, float quantity, IDragContainerHandler from)
        {
            if (resourceID == ResourceID.res_fuel)
            {
                // Takes no more than the free space: with capacity 60, 45 held and 30 offered,
                // only 15 is moved.
                var fuelForAdding = UnityEngine.Mathf.Min(FuelCapacity - FuelQuantity, quantity);
                // Takes the amount from the source before adding it to this tank.
                from.RemoveResourcesDuringDrag(new Dictionary<ResourceID, float>() { { ResourceID.res_fuel, fuelForAdding } });
                AddFuel(fuelForAdding);
            }
        }
    }
}
