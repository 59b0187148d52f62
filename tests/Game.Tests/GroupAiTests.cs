using System;
using System.Collections.Generic;
using System.Linq;
using Commands;
using Controllers;
using GameInput;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.States;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class GroupAiTests
    {
        [Fact]
        public void HordeFromTheSwarmCommandGoesForItsTargetAtNightAndHidesByDay() => Play.Run(HordeGoesForItsTarget);

        [Fact]
        public void SquadWithoutATreeCarriesOutThePlayersOrder() => Play.Run(SquadCarriesOutTheOrder);

        private static GameConsoleCommandHandler Console() =>
            Object.FindObjectOfType<SceneContext>().Container.Resolve<GameConsoleCommandHandler>();

        private static IEnumerable<Func<bool>> HordeGoesForItsTarget()
        {
            yield return Play.Started;
            // The typed lines "SetHour 23" and "SpawnSwarmAtCursor 4 1", then a click beside the headquarters.
            Console().SetHour(23);
            Console().SpawnSwarmAtCursor(4, 1);
            Building hq = BuildingsController.MainHeadquarter;
            ((Action<Vector3>)Play.Get(CursorsManager.CurrentCursor, "_instantiateAction"))(hq.Position + new Vector3(60, 0, 0));
            Group horde = null;
            yield return () => (horde = Object.FindObjectsOfType<Group>().FirstOrDefault(g => g.Fraction == Fraction.Infected && g.Characters.Count > 0)) != null;
            Assert.True(horde.AIManager.HasActiveAI);
            Assert.True(horde.OrdersHandlers.HasNoOrder());

            Vector3 entrance = hq.GetClosestEntrance(horde.Position);
            yield return () => (horde.Position - entrance).magnitude < 1;

            Console().SetHour(10);
            yield return () => horde.StateMachine.InState<HideState>();
        }

        private static IEnumerable<Func<bool>> SquadCarriesOutTheOrder()
        {
            yield return Play.Started;
            Group squad = Object.FindObjectsOfType<Group>().Single(g => g.Fraction == Fraction.Player);
            Assert.False(squad.AIManager.HasActiveAI);
            // The squad selected (without its info panel), then a right click on the ground beside the headquarters.
            var squads = Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();
            Play.Call(squads, "AddSquadToSelected", squad);
            Vector3 target = BuildingsController.MainHeadquarter.Position + new Vector3(40, 0, 0);
            squads.MoveSelectedTo(target);

            yield return () => squad.OrdersHandlers.HasNoOrder();
            Assert.True((squad.Position - target).magnitude < 3);
        }
    }
}
