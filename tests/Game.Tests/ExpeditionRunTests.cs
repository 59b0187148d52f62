using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Expedition;
using Gameplay.Units;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ExpeditionRunTests
    {
        [Fact]
        public void SquadTravelsToAnExpeditionTileScavengesItAndComesBack() => Play.Run(Expedition);

        private static IEnumerable<Func<bool>> Expedition()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            yield return () => squad.IsInsideEnterable() && TimeController.GameplayTime > 0;
            ExpeditionTilerTile tile = container.Resolve<ExpeditionGridController>().AvailableExpeditionTiles
                .Where(t => t.Scavengable).OrderBy(t => Vector3.Distance(t.Pivot, squad.Position)).First();
            // The squad clicked, then the tile clicked in the expedition view.
            squads.OnSquadClicked(squad, null, false);
            squads.MoveToExpeditionTile(tile.Coords);
            // The clock's fast-forward button.
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            yield return () => tile.IsScavenged();
            Assert.True(tile.HasResourceToTake());
            squads.MoveSelected(BuildingsController.MainHeadquarter);
            yield return () => squad.IsInsideEnterable(BuildingsController.MainHeadquarter);
        }
    }
}
