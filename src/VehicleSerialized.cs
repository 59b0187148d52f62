/*
 * Captures one vehicle as a value type. It stores the vehicle's type, placement, capture progress,
 * ammo, discovery, colour, hit count, driving flags, health, fuel, trunk contents, owner id, its
 * own id and its state. Everything is read in one pass from the live vehicle.
 */
using Gameplay.Vehicles;
using Newtonsoft.Json;
using Serialization.Data.MapObjects;
using System.Collections.Generic;
using UnityEngine;

public struct VehicleSerialized
{
    /// <summary>
    /// State is a plain field, unlike the other members, which are properties, and the constructor
    /// assigns it last.
    /// </summary>
    [JsonProperty] public Vehicle.VehicleStates State;

    [JsonProperty] public VehicleType VehicleType { readonly get; private set; }

    [JsonProperty] public SerializedMapObject MapObject { readonly get; private set; }

    [JsonProperty] public float ProgressOfTakingVehicle { readonly get; private set; }
    [JsonProperty] public float CurrentAmmoCapacity { readonly get; private set; }
    [JsonProperty] public bool IsDiscovered { readonly get; private set; }

    [JsonProperty] public float ColorHue { readonly get; private set; }
    [JsonProperty] public float ColorBrightness { readonly get; private set; }
    [JsonProperty] public float ColorSaturation { readonly get; private set; }

    [JsonProperty] public float HitCounter { readonly get; private set; }

    [JsonProperty] public bool DriveOffRoad { readonly get; private set; }
    [JsonProperty] public bool HasDriver { readonly get; private set; }
    [JsonProperty] public bool IsWaiting { readonly get; private set; }

    [JsonProperty] public float Hp { readonly get; private set; }
    [JsonProperty] public float Fuel { readonly get; private set; }

    [JsonProperty] public List<Gameplay.InGameResources.ResourceQuantity> ResourcesInTrunk { readonly get; private set; }
    [JsonProperty] public string OwnerId { readonly get; private set; }

    [JsonProperty] public string Id { readonly get; private set; }

    public VehicleSerialized(Vehicle vehicle)
    {
        VehicleType = vehicle.Data.GetVehicleType();

        Transform vehicleTransform = vehicle.transform;
        // Rotation uses the transform's local Euler angles, whereas placeable structures save
        // world angles. The position comes from vehicle.Position rather than from the transform.
        MapObject = new SerializedMapObject(vehicle.Position, vehicleTransform.localEulerAngles,
            vehicleTransform.localScale);

        ProgressOfTakingVehicle = vehicle.ProgressOfTakingVehicle;
        CurrentAmmoCapacity = vehicle.CurrentAmmoCapacity;
        IsDiscovered = vehicle.IsDiscovered;
        ColorHue = vehicle.ColorHue;
        ColorBrightness = vehicle.ColorBrightness;
        ColorSaturation = vehicle.ColorSaturation;
        HitCounter = vehicle.HitCounter;
        DriveOffRoad = vehicle.DriveOffRoad;
        HasDriver = vehicle.HasDriver;
        IsWaiting = vehicle.IsWaiting;
        Hp = vehicle.Health.Hp;
        // Fuel is the quantity in the fuel tank. The trunk is converted to a list of resource
        // quantities.
        Fuel = vehicle.Fuel.FuelTank.Quantity;
        ResourcesInTrunk = vehicle.Trunk.ConvertToResourceQuantityList();

        // A vehicle without an owner saves a null OwnerId.
        OwnerId = vehicle.Owner == null ? null : vehicle.Owner.Id;
        Id = vehicle.Id;
        State = vehicle.VehicleState;
    }
}
