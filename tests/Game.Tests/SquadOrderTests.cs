using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.Orders;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadOrderTests
    {
        [Fact]
        public void SelectedSquadMovesToAPointThenIntoABuildingAndArrives() => Play.Run(MoveToBuilding);

        [Fact]
        public void MoveOffTheMapIsRefused() => Play.Run(MoveOffTheMap);

        private static SquadsController Squads => Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();

        private static IEnumerable<Func<bool>> MoveToBuilding()
        {
            yield return Play.Started;
            Group squad = Squads.Squads.Single();
            yield return () => squad.IsInsideEnterable() && TimeController.GameplayTime > 0;
            // A squad has no tree of its own: once the game's clock runs, it carries out the player's orders, out of the HQ,
            // to a point on the ground, where its members gather, then back into it by a click on the building.
            Assert.False(squad.AIManager.HasActiveAI);
            Squads.OnSquadClicked(squad, null, false);
            Vector3 point = squad.Position + new Vector3(-80, 0, -80);
            Squads.MoveSelectedTo(point);
            Assert.IsType<MoveOrder>(squad.OrdersHandlers.CurrentOrder);
            // Arriving completes the order without also cancelling it.
            bool canceled = false;
            squad.OrdersHandlers.CurrentOrder.OnCanceled += _ => canceled = true;
            yield return () => squad.OrdersHandlers.CurrentOrder == null;
            Assert.True(squad.Movement.HasReachedDestination());
            Assert.False(canceled);
            Assert.All(squad.Characters, member => Assert.True(Vector3.Distance(member.Position, point) < squad.Radius));
            Squads.MoveSelected(BuildingsController.MainHeadquarter);
            yield return () => squad.IsInsideEnterable(BuildingsController.MainHeadquarter);
        }

        private static IEnumerable<Func<bool>> MoveOffTheMap()
        {
            yield return Play.Started;
            Group squad = Squads.Squads.Single();
            Squads.OnSquadClicked(squad, null, false);
            Squads.MoveSelectedTo(new Vector3(-5000, 0, -5000));
            Assert.Null(squad.OrdersHandlers.CurrentOrder);
            Assert.Equal(squad, Squads.SelectedSquads.Single());
        }
    }
}
