using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Navigation.Paths;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PathLineTests
    {
        [Fact]
        public void MovingSquadDrawsItsPathUntilItArrivesAndItsQueuedPathUntilDeselected() => Play.Run(DrawPath);

        private static float Apart(Vector3 a, Vector3 b) => Vector2.Distance(new Vector2(a.x, a.z), new Vector2(b.x, b.z));

        private static IEnumerable<Func<bool>> DrawPath()
        {
            yield return Play.Started;
            var squads = Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            yield return () => squad.IsInsideEnterable() && Controllers.Time.TimeController.GameplayTime > 0;
            squads.OnSquadClicked(squad, null, false);
            Vector3 target = squad.Position + new Vector3(60, 0, 60);
            squads.MoveSelectedTo(target);
            // With Shift held, the order to the HQ waits behind the move.
            squad.OrdersHandlers.GiveOrder(new MoveToBuildingOrder(BuildingsController.MainHeadquarter, false), false);
            yield return () => !squad.IsInsideEnterable();
            yield return Play.Frames(5);

            // The line runs from the squad along its path to the target; the queued order's line joins the target to the HQ.
            var line = (PathLine)Play.Get(squad.PathDrawer, "_pathLine");
            var queued = ((List<PathLine>)Play.Get(squad.PathDrawer, "_nextPathLines")).Single();
            LineRenderer renderer = line.lineRender;
            Assert.True(renderer.positionCount > 2);
            Assert.True(Apart(renderer.GetPosition(0), squad.Position) < 5f);
            Assert.True(Apart(renderer.GetPosition(renderer.positionCount - 1), target) < 5f);
            Assert.Equal(2, queued.lineRender.positionCount);

            // Deselected, the squad keeps its line while it moves, and the queued line goes back to the pool; selected
            // again and sent into the HQ, its line goes back to the pool once it is in.
            squads.OnSquadClicked(squad, null, false);
            Assert.False(queued.gameObject.activeSelf);
            Assert.True(line.gameObject.activeSelf);
            squads.OnSquadClicked(squad, null, false);
            squads.MoveSelected(BuildingsController.MainHeadquarter);
            yield return () => squad.IsInsideEnterable(BuildingsController.MainHeadquarter);
            yield return Play.Frames(2);
            Assert.Null(Play.Get(squad.PathDrawer, "_pathLine"));
            Assert.False(line.gameObject.activeSelf);
        }
    }
}
