/*
 * Drives a loaded game through three fight scenarios. In the first, a squad is ordered onto a
 * spawned horde until one side is empty. In the second, a squad is sent into the adaptable
 * building nearest the main headquarters, where a hidden horde waits. In the third, a distance
 * sort meets a destroyed group. Each scenario is an iterator handed to Play.Run that takes its
 * services from the scene's Zenject container, and each yielded condition gates the assertions
 * that follow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Commands;
using Controllers;
using Controllers.Time;
using GameInput;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Comparers;
using Gameplay.Units.Enemy;
using Gameplay.Units.Interfaces;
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

        [Fact]
        public void SquadEnteringABuildingWithHiddenInfectedCallsInTheHorde() => Play.Run(FindAHiddenHorde);

        private static IEnumerable<Func<bool>> FightAHorde()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            // Hour 22 puts the fight at night. Two frames pass before the horde is spawned 30
            // units along x from the squad.
            container.Resolve<GameConsoleCommandHandler>().SetHour(22);
            yield return Play.Frames(2);
            Group horde = container.Resolve<GroupBuilder>().SpawnGroupAt(squad.Position + new Vector3(30, 0, 0),
                container.Resolve<GroupsConfig>().GetDraftByName("inf_human"), 3);
            // The squad sees the horde, is clicked and the horde right-clicked.
            yield return () => horde.IsVisible();
            // The squad is selected first, so the right-click on the horde becomes the squad's
            // order. The order is asserted at once, with no frame in between.
            squads.OnSquadClicked(squad, null, false);
            horde.GroupMouseEventsHandler.OnReleasedSecondary(CursorsManager.CurrentCursor);
            Assert.IsType<AttackGroupOrder>(squad.OrdersHandlers.CurrentOrder);
            // This counts damage events, not damage: each subtraction with reason Enemy adds one
            // whatever its amount, and any other reason adds zero. The handlers are attached
            // before the fight wait so that no hit during it is missed.
            int hits = 0;
            foreach (Character member in squad.Characters)
            {
                member.Health.OnHealthSubtracted += (reason, amount) => hits += reason == SubtractionHpReason.Enemy ? 1 : 0;
            }
            // The wait ends when either group is empty, so it does not matter which side wins.
            yield return () => horde.IsEmpty() || squad.IsEmpty();
            // The horde fought back through its tree.
            Assert.True(hits > 0);
        }

        private static IEnumerable<Func<bool>> FindAHiddenHorde()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            // The target is the adaptable building nearest the main headquarters. First throws if
            // the scene has no adaptable building.
            Building hq = BuildingsController.MainHeadquarter;
            Building building = Object.FindObjectsOfType<Building>().Where(b => b.CanAdapt)
                .OrderBy(b => Vector3.Distance(b.transform.position, hq.transform.position)).First();
            // Infected hidden in the building, as an event puts them there.
            Group horde = container.Resolve<GroupBuilder>().SpawnGroupInBuilding(building,
                container.Resolve<GroupsConfig>().GetDraftByName("inf_human"), 3, 0f);
            // Spawned inside the building, the horde starts hidden.
            Assert.False(horde.IsVisible());
            // The squad is clicked and the building right-clicked. It calls the horde in as it comes near, and again when
            // its first member inside finds them.
            squads.OnSquadClicked(squad, null, false);
            building.OnReleasedSecondaryICursor(CursorsManager.CurrentCursor);
            // Fast time shortens the squad's walk to the building.
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            // This counts the alerts by splitting the log on the phrase. A log holding it twice
            // splits into three pieces, so 3 - 1 = 2. The log text is read anew on every call.
            Func<int> calls = () => SaveHandler.SaveData.TransmissionLog.GetAsText().Split("Horde spotted!").Length - 1;
            yield return () => calls() > 0;
            // The first alert comes while the horde is still hidden, from the squad's approach.
            // The horde turns visible only later, and by then exactly two alerts are logged.
            Assert.False(horde.IsVisible());
            yield return () => horde.IsVisible();
            Assert.Equal(2, calls());
        }

        [Fact]
        public void DestroyedTargetSortsAfterALiveOneThoughNearer() => Play.Run(SortWithDestroyedTarget);

        private static IEnumerable<Func<bool>> SortWithDestroyedTarget()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Group squad = container.Resolve<SquadsController>().Squads.Single();
            Vector3 spot = squad.Position + new Vector3(30, 0, 0);
            Group horde = container.Resolve<GroupBuilder>().SpawnGroupAt(spot, container.Resolve<GroupsConfig>().GetDraftByName("inf_human"), 3);
            // Object.Destroy takes effect at the end of the frame, so the wait relies on Unity's
            // overloaded == to report the destroyed object. The C# reference itself stays in the
            // list below.
            Object.Destroy(horde.gameObject);
            yield return () => horde == null;
            // A detector at the horde's spot that still lists the destroyed horde sorts the farther squad first.
            var targets = new List<ITargetable> { horde, squad };
            // The destroyed horde sits at the comparer's origin and the squad 30 units away, yet
            // the squad must still sort first.
            targets.Sort(new TargetDistanceComparer(spot));
            Assert.Same(squad, targets[0]);
        }
    }
}
