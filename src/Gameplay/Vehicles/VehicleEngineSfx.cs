/*
 * Serializable pairing of a vehicle type with an Addressables reference to its engine sound clip,
 * exposed read-only for lookup.
 */
using System;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Gameplay.Vehicles
{
    [Serializable]
    public class VehicleEngineSfx
    {
        [SerializeField] private VehicleType vehicleType;
        [SerializeField] private AssetReference engineClip;
        public VehicleType TypeOfVehicle => vehicleType;
        public AssetReference EngineClip => engineClip;
    }
}
