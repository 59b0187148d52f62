using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Commands;
using GameInput;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.States;
using Opencoding.CommandHandlerSystem;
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

        private static IEnumerable<Func<bool>> HordeGoesForItsTarget()
        {
            yield return Play.Started;
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("SetHour 23"));
            // The swarm command (one this build's console does not offer) puts a swarm where the player then clicks,
            // beside the headquarters.
            Object.FindObjectOfType<SceneContext>().Container.Resolve<GameConsoleCommandHandler>().SpawnSwarmAtCursor(4, 1);
            Building hq = BuildingsController.MainHeadquarter;
            ((Action<Vector3>)Play.Get(CursorsManager.CurrentCursor, "_instantiateAction"))(hq.Position + new Vector3(60, 0, 0));
            Group horde = null;
            yield return () => (horde = Object.FindObjectsOfType<Group>().FirstOrDefault(g => g.Fraction == Fraction.Infected && g.Characters.Count > 0)) != null;
            Assert.True(horde.AIManager.HasActiveAI);
            Assert.True(horde.OrdersHandlers.HasNoOrder());

            // It stands at the HQ's wall, where its melee fighters take their attack points.
            yield return () => (hq.GetComponent<Collider>().ClosestPoint(horde.Position) - horde.Position).magnitude < 1;
            // Its fighters strike the HQ from there.
            yield return () => hq.Health.Hp < hq.Health.MaxHp;

            Assert.True(CommandHandlers.ExecuteCommand("SetHour 10"));
            yield return () => horde.StateMachine.InState<HideState>();
        }
    }
}
