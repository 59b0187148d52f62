using System;
using System.Collections.Generic;
using System.Linq;
using Commands;
using GameInput;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Enemy;
using Gameplay.Units.Orders;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FightTests
    {
        [Fact]
        public void SquadOrderedAtAHordeFightsItUntilOneSideDies() => Play.Run(FightAHorde);

        private static IEnumerable<Func<bool>> FightAHorde()
        {
            yield return Play.Started;
            // The squad and horde are found through the scene's DI container, so Play.Started must
            // come first.
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            // The clock is set to hour 22 and given two frames before the horde spawns.
            container.Resolve<GameConsoleCommandHandler>().SetHour(22);
            yield return Play.Frames(2);
            // The horde of three is spawned 30 units along x from the squad.
            Group horde = container.Resolve<GroupBuilder>().SpawnGroupAt(squad.Position + new Vector3(30, 0, 0),
                container.Resolve<GroupsConfig>().GetDraftByName("inf_human"), 3);
            // The squad sees the horde, is clicked and the horde right-clicked.
            yield return () => horde.IsVisible();
            squads.OnSquadClicked(squad, null, false);
            horde.GroupMouseEventsHandler.OnReleasedSecondary(CursorsManager.CurrentCursor);
            // Selecting the squad and then right-clicking the horde must leave an attack order as
            // the current one.
            Assert.IsType<AttackGroupOrder>(squad.OrdersHandlers.CurrentOrder);
            int hits = 0;
            foreach (Character member in squad.Characters)
            {
                // Only hits with reason Enemy count, and only those after this subscription.
                member.Health.OnHealthSubtracted += (reason, amount) => hits += reason == SubtractionHpReason.Enemy ? 1 : 0;
            }
            // Waits until either group is empty.
            yield return () => horde.IsEmpty() || squad.IsEmpty();
            // The horde fought back through its tree.
            Assert.True(hits > 0);
        }
    }
}
