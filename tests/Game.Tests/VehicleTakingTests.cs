/*
 * Drives one play session in which the lone squad is sent toward the nearest abandoned,
 * undiscovered vehicle. The squad spots the vehicle before reaching it, takes it on a right-click,
 * and leaves it through the squad panel. SpotAndTake is an iterator handed to Play.Run, and the
 * steps between its yielded conditions run in order. Each step relies on the state that the
 * previous condition waited for.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using GameInput;
using Gameplay.Units;
using Gameplay.Vehicles;
using UI.InfoPanels;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class VehicleTakingTests
    {
        [Fact]
        public void SquadSpotsAVehicleOnItsWayAndTakesIt() => Play.Run(SpotAndTake);

        private static IEnumerable<Func<bool>> SpotAndTake()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            yield return () => squad.IsInsideEnterable() && TimeController.GameplayTime > 0;
            // Picks the vehicle closest to the squad. The asserts below require it to start
            // undiscovered and abandoned.
            Vehicle vehicle = container.Resolve<VehiclesController>().Vehicles.OrderBy(v => Vector3.Distance(v.transform.position, squad.Position)).First();
            Assert.False(vehicle.IsDiscovered);
            Assert.True(vehicle.IsAbandoned);
            // Sent towards it, the squad sees it before it gets there; then the vehicle right-clicked.
            squads.OnSquadClicked(squad, null, false);
            // The target is 30 units short of the vehicle, on the squad's side. With the squad at
            // (100,0,0) and the vehicle at the origin, the point is (30,0,0), so discovery at 30
            // to 60 units happens while the squad is still approaching.
            squads.MoveSelectedTo(vehicle.transform.position + (squad.Position - vehicle.transform.position).normalized * 30f);
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            yield return () => vehicle.IsDiscovered;
            Assert.InRange(Vector3.Distance(vehicle.transform.position, squad.Position), 30f, 60f);
            vehicle.OnReleasedSecondary(CursorsManager.CurrentCursor);
            yield return () => vehicle.Owner == squad;
            Assert.Equal(vehicle, squad.VehicleHandler.Vehicle);
            Assert.False(vehicle.IsAbandoned);
            // The squad panel's leave button: the squad gets out beside the car.
            var panel = (SquadPanelInfo)InfoPanelController.Instance.CurrentDisplayedPanel;
            ((TooltipTriggerUI)Play.Get(panel, "leaveVehicleTooltipTrigger")).GetComponent<Button>().onClick.Invoke();
            Assert.False(squad.VehicleHandler.HaveVehicle());
            Assert.All(squad.Characters, character => Assert.InRange(Vector3.Distance(vehicle.transform.position, character.transform.position), 0f, 5f));
        }
    }
}
