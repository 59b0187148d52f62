using System;
using System.Collections.Generic;
using Controllers;
using Gameplay.Vehicles;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class VehicleTests
    {
        [Fact]
        public void AbandonedSedansAreParkedOnTheStreets() => Play.Run(VehiclesOnTheMap);

        private static IEnumerable<Func<bool>> VehiclesOnTheMap()
        {
            yield return Play.Started;
            IReadOnlyList<Vehicle> vehicles = Object.FindObjectOfType<SceneContext>().Container.Resolve<VehiclesController>().Vehicles;
            Assert.NotEmpty(vehicles);
            Assert.All(vehicles, vehicle =>
            {
                Assert.True(vehicle.IsAbandoned);
                Assert.Equal(VehicleType.ve_sedan, vehicle.Data.GetVehicleType());
                Assert.Equal(50, vehicle.MaxFuelCapacity);
            });
        }
    }
}
