/*
 * Keeps the vehicles on the map and serves them to search as an object container, to panel cycling
 * through the next or previous discovered vehicle, and to saving and loading. Vehicles join only
 * through AddVehicle, which skips null and duplicates and links each one back to this controller.
 * InitAbandonedVehicle, TakeVehicle and Load all route through it. Destroyed vehicles can remain
 * listed, so each read tests entries with Unity's object check, and saving prunes them first.
 */
using System;
using System.Collections.Generic;
using GameInput;
using Gameplay.ObjectsSearching;
using Gameplay.Vehicles;
using Serialization;
using UI.InfoPanels;
using UnityEngine;

namespace Controllers
{
    /// <summary>
    /// Holds every vehicle on the map, abandoned or owned, for search, panels, and save and load.
    /// </summary>
    public class VehiclesController : SerializableType, IObjectsContainer, IHasLoopingList
    {
        /// <summary>
        /// List order sets the order in which next and previous step through vehicles.
        /// </summary>
        private readonly List<Vehicle> _vehicles = new List<Vehicle>();
        /// <summary>
        /// Used only by Load, for saved vehicles that have no match in the list.
        /// </summary>
        private readonly Vehicle.Factory _vehicleFactory;

        /// <summary>
        /// Raised when a squad takes over a vehicle.
        /// </summary>
        public static event Action<Vehicle> OnAbandonedVehicleTaken;

        public VehiclesController(Vehicle.Factory vehicleFactory)
        {
            _vehicleFactory = vehicleFactory;
        }

        public IReadOnlyList<Vehicle> Vehicles => _vehicles;

        public SearchType SearchType => SearchType.Vehicle;
        public Type ContainerObjectType => typeof(Vehicle);
        /// <summary>
        /// The same list is returned through IReadOnlyList covariance, not copied.
        /// </summary>
        public IReadOnlyList<ISearchableObject> Objects => _vehicles;

        public void AddVehicle(Vehicle vehicle)
        {
            if (vehicle == null || _vehicles.Contains(vehicle))
            {
                return;
            }

            // The back-link is set before the vehicle is listed.
            vehicle.SetVehiclesController(this);
            _vehicles.Add(vehicle);
        }

        /// <summary>
        /// Registers a vehicle found on the map: it gets an id, starting fuel and some damage.
        /// </summary>
        public void InitAbandonedVehicle(Vehicle vehicle)
        {
            // Initialization runs even for a vehicle already listed, since the duplicate check
            // only comes later in AddVehicle.
            vehicle.InitializeAsAbandonVehicle();
            AddVehicle(vehicle);
        }

        public void TakeVehicle(Vehicle vehicle)
        {
            AddVehicle(vehicle);
            // The static event fires even when the vehicle was already listed.
            OnAbandonedVehicleTaken?.Invoke(vehicle);
        }

        public Vehicle GetVehicleById(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return null;
            }

            for (int i = 0; i < _vehicles.Count; i++)
            {
                // The first live match wins. Destroyed entries are passed over.
                if (_vehicles[i] && _vehicles[i].HasId(id))
                {
                    return _vehicles[i];
                }
            }

            return null;
        }

        public VehiclesInfo GetVehiclesInfo()
        {
            // Starting from 0, an empty or all-destroyed list yields 0. Capacities of 40 and 120
            // yield 120.
            float ammoHighest = 0f;
            for (int i = 0; i < _vehicles.Count; i++)
            {
                if (_vehicles[i])
                {
                    ammoHighest = Mathf.Max(ammoHighest, _vehicles[i].AmmoCapacity);
                }
            }

            return new VehiclesInfo(ammoHighest);
        }

        public void ShowAllVehicles()
        {
            for (int i = 0; i < _vehicles.Count; i++)
            {
                if (_vehicles[i])
                {
                    _vehicles[i].DiscoverVehicle();
                }
            }
        }

        public IClickable GetNextElement(IClickable currentElement)
        {
            return Step(currentElement, 1);
        }

        public IClickable GetPreviousElement(IClickable currentElement)
        {
            return Step(currentElement, -1);
        }

        /// <summary>
        /// Walks the list with wrap-around to the next discovered vehicle.
        /// </summary>
        private IClickable Step(IClickable currentElement, int direction)
        {
            // An element that is not a listed vehicle comes back unchanged.
            int index = currentElement is Vehicle current ? _vehicles.IndexOf(current) : -1;
            if (index < 0)
            {
                return currentElement;
            }

            // Counting up to Count makes the last probe the current vehicle itself. With no other
            // discovered vehicle, the current one or the unchanged element is returned.
            for (int i = 1; i <= _vehicles.Count; i++)
            {
                // C# % keeps the dividend's sign, hence adding Count. With Count 5, index 0 and
                // direction -1, the first probe is (-1 % 5 + 5) % 5 = 4, which wraps to the last
                // vehicle.
                Vehicle vehicle = _vehicles[((index + direction * i) % _vehicles.Count + _vehicles.Count) % _vehicles.Count];
                if (vehicle && vehicle.IsDiscovered)
                {
                    return vehicle;
                }
            }

            return currentElement;
        }

        public override void InitSerializedObjectInfo(OnSaveSignal saveSignal)
        {
            // Pruning destroyed vehicles first means the serializer sees only live ones.
            _vehicles.RemoveAll(v => !v);
            var serialized = new VehiclesControllerSerialized();
            serialized.Serialize(this);
            saveSignal.SaveData.VehiclesControllerSerialized = serialized;
        }

        /// <summary>
        /// Restores saved vehicles, onto the map's own vehicle with the same id when there is one.
        /// Owners are set when their squads load.
        /// </summary>
        public override void Load()
        {
            // Without a saved vehicles section, the current vehicles stay as they are.
            List<VehicleSerialized> saved = SaveHandler.SaveData.VehiclesControllerSerialized?.VehicleSerializedList;
            if (saved == null)
            {
                return;
            }

            foreach (VehicleSerialized data in saved)
            {
                // Only vehicles already listed can match by id. Any other saved id gets a new
                // vehicle at the saved position.
                Vehicle vehicle = GetVehicleById(data.Id);
                Quaternion rotation = Quaternion.Euler(data.MapObject.Rotation);
                if (vehicle == null)
                {
                    vehicle = _vehicleFactory.Create(data.Id, data.VehicleType, data.MapObject.Position, rotation);
                    AddVehicle(vehicle);
                }
                else
                {
                    vehicle.transform.position = data.MapObject.Position;
                    vehicle.transform.rotation = rotation;
                }

                // Scale and everything after it apply to both matched and newly created vehicles.
                vehicle.transform.localScale = data.MapObject.Scale;
                vehicle.ColorHue = data.ColorHue;
                vehicle.ColorBrightness = data.ColorBrightness;
                vehicle.ColorSaturation = data.ColorSaturation;
                vehicle.UpdateColor();
                vehicle.HitCounter = data.HitCounter;
                vehicle.DriveOffRoad = data.DriveOffRoad;
                vehicle.IsWaiting = data.IsWaiting;
                vehicle.SetHasDriverStatus(data.HasDriver);
                vehicle.SetAmmoCapacity(data.CurrentAmmoCapacity);
                vehicle.Health.SetHp(data.Hp);
                // Emptying the tank first makes the fuel equal the saved amount, instead of adding
                // to what the vehicle already held.
                vehicle.Fuel.FuelTank.Clear(false);
                vehicle.Fuel.FuelTank.Add(data.Fuel);
                // Clearing first means a null saved list leaves the trunk empty rather than
                // keeping its current contents.
                vehicle.Trunk.Clear();
                if (data.ResourcesInTrunk != null)
                {
                    vehicle.Trunk.LoadResources(data.ResourcesInTrunk);
                }

                // Loading only turns discovery on. A vehicle saved as undiscovered keeps whatever
                // discovery it already had.
                if (data.IsDiscovered)
                {
                    vehicle.DiscoverVehicle();
                }

                // State is set last, after every other saved value is in place.
                vehicle.SetState(data.State);
            }
        }
    }
}
