/*
 * Plays a game scenario in which two squads are formed from civilians at the main headquarter and
 * one of them is then disbanded, with the squad list and the worker count checked after each step.
 * Play.Run drives the iterator, waiting on each yielded condition before the next step, and the
 * scene's Zenject container supplies the controllers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.Units;
using Gameplay.Units.Orders;
using Gameplay.Units.Player.Workers;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadFormingTests
    {
        [Fact]
        public void TwoSquadsAreFormedAtTheHqAndOneDisbandsBackIntoWorkers() => Play.Run(FormTwoDisbandOne);

        private static IEnumerable<Func<bool>> FormTwoDisbandOne()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            // The first squad's marker shows on the map.
            Assert.True(squads.Squads.Single().Pointer.gameObject.activeSelf);
            // This baseline is taken before any forming, because each new squad takes its members
            // out of the workers count.
            int workers = WorkersController.WorkersCount;
            // What the HQ panel's new-squad button makes, twice.
            Group first = container.Resolve<SquadsCreator>().TransformCiviliansToSquadAtBuilding(BuildingsController.MainHeadquarter);
            Group second = container.Resolve<SquadsCreator>().TransformCiviliansToSquadAtBuilding(BuildingsController.MainHeadquarter);
            // The three squads are the one present at start plus the two just formed.
            Assert.Equal(3, squads.Squads.Count);
            Assert.Equal(workers - first.Characters.Count - second.Characters.Count, WorkersController.WorkersCount);
            // The squad panel's disband button.
            second.OrdersHandlers.GiveOrder(new DisbandOrder());
            // The scenario waits for the list to drop back to two rather than checking at once;
            // after that, only the first squad's members are still missing from the workers.
            yield return () => squads.Squads.Count == 2;
            Assert.Contains(first, squads.Squads);
            Assert.Equal(workers - first.Characters.Count, WorkersController.WorkersCount);
        }
    }
}
