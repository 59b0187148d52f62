/*
 * Plays an expedition from start to finish in the started game. An antenna is built 40 units from
 * the HQ while time runs fast, and the scavengable tile nearest the only squad is picked. The
 * squad is then selected and the tile right-clicked. Finally the squad is sent back into the HQ.
 * Each stage waits on a condition rather than on a fixed number of frames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Expedition;
using Gameplay.Rebuilding.Towers;
using Gameplay.Units;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ExpeditionRunTests
    {
        [Fact]
        public void SquadRightClickedOntoATileInAnAntennasRadiusTravelsThereScavengesItAndComesBack() => Play.Run(Expedition);

        private static IEnumerable<Func<bool>> Expedition()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            // The test starts only once the squad is inside a building and gameplay time has
            // advanced.
            yield return () => squad.IsInsideEnterable() && TimeController.GameplayTime > 0;
            // An antenna tower built by the HQ opens the expedition tiles within its radius.
            Vector3 at = BuildingsController.MainHeadquarter.transform.position + new Vector3(0f, 0f, 40f);
            PlacingTests.Put(PlacingTests.Pick("buildings", "bld_antenna"), at);
            var antenna = PlacingTests.Placed<Tower>();
            // The clock's fast-forward button.
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            yield return () => antenna.IsDone;
            ExpeditionTilerTile tile = container.Resolve<ExpeditionGridController>().AvailableExpeditionTiles
                .Where(t => t.Scavengable).OrderBy(t => Vector3.Distance(t.Pivot, squad.Position)).First();
            ExpeditionTile view = Object.FindObjectOfType<ExpeditionTilesInteraction>().GetTile(tile.Coords);
            Assert.True(view.IsInteractionEnable);
            // The squad clicked, then the tile right-clicked in the expedition view.
            squads.OnSquadClicked(squad, null, false);
            var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Right };
            view.OnPointerDown(click);
            view.OnPointerUp(click);
            yield return () => tile.IsScavenged();
            Assert.True(tile.HasResourceToTake());
            // Once the tile is scavenged and has resources to take, the squad is ordered back, and
            // the test waits until it is inside the HQ.
            squads.MoveSelected(BuildingsController.MainHeadquarter);
            yield return () => squad.IsInsideEnterable(BuildingsController.MainHeadquarter);
        }
    }
}
