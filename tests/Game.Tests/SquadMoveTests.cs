using System;
using System.Collections.Generic;
using System.Linq;
using Controllers.Time;
using Gameplay.Units;
using Gameplay.Units.Orders;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadMoveTests
    {
        [Fact]
        public void SelectedSquadMovesToAPointAndGathersThere() => Play.Run(MoveToPoint);

        private static SquadsController Squads => Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();

        private static IEnumerable<Func<bool>> MoveToPoint()
        {
            yield return Play.Started;
            Group squad = Squads.Squads.Single();
            yield return () => squad.IsInsideEnterable() && TimeController.GameplayTime > 0;
            // What the right click on the ground calls with the point under the pointer.
            Squads.OnSquadClicked(squad, null, false);
            Vector3 point = squad.Position + new Vector3(-80, 0, -80);
            Squads.MoveSelectedTo(point);
            Assert.IsType<MoveOrder>(squad.OrdersHandlers.CurrentOrder);
            yield return () => squad.OrdersHandlers.CurrentOrder == null;
            Assert.True(squad.Movement.HasReachedDestination());
            Assert.All(squad.Characters, member => Assert.True(Vector3.Distance(member.Position, point) < squad.Radius));
        }
    }
}
