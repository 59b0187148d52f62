/*
 * Plays the spotting of immigrants. A cheat spawns a group, and the test waits until the group
 * heads for the HQ's nearest entrance. The only squad is sent to a point on that path, and with
 * fast time a transmission with answers opens when the squad meets the group. Picking the second
 * answer declines the group, and it turns away from the HQ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using DialogueSystem.Runtime.Core;
using Gameplay.Immigrants;
using Gameplay.Units;
using Opencoding.CommandHandlerSystem;
using TransmissionSystem;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ImmigrantsSpottedTests
    {
        [Fact]
        public void SquadSpotsImmigrantsOnTheirWayAndThePlayerTurnsThemAway() => Play.Run(SpotAndRefuse);

        private static IEnumerable<Func<bool>> SpotAndRefuse()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            // Cheats are enabled and three frames pass before this command, and the command must
            // report that it ran.
            Assert.True(CommandHandlers.ExecuteCommand("SpawnImmigrants 3"));
            Group immigrants = Object.FindObjectsOfType<Group>().Single(g => g.Fraction == Fraction.Immigrants);
            // The group's position stays zero until it has been placed, so the entrance is looked
            // up only after that.
            yield return () => immigrants.Position != Vector3.zero;
            Vector3 entrance = BuildingsController.MainHeadquarter.GetClosestEntrance(immigrants.Position);
            yield return () => immigrants.Movement.Destination == entrance;
            // The squad goes out to meet them on their way to the headquarters, far from it.
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            squads.OnSquadClicked(squad, null, false);
            // A lerp of 0.3 puts the squad's target 30 percent of the way from the entrance to the
            // group, on the group's route and away from the HQ.
            squads.MoveSelectedTo(Vector3.Lerp(entrance, immigrants.Position, 0.3f));
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            var transmissions = Object.FindObjectOfType<TransmissionManager>();
            var panel = ((DialogueManager)Play.Get(transmissions, "_dialogueManager")).DialoguePanel;
            yield return () => panel.AnswersVisible;
            Assert.Equal("immigrants_spotted", transmissions.ActiveDialogueId);
            // The dialogue must open while the group is outside the 20-unit zone check and within
            // 20 units of the squad, so the squad, not the HQ, spotted it.
            Assert.False(immigrants.IsInZone(20f));
            Assert.InRange(Vector3.Distance(immigrants.Position, squad.Position), 0f, 20f);

            // Answer 1 declines the group. The state changes at once, and the destination moves
            // away from the HQ entrance later.
            panel.Options[1].Click();
            Assert.Equal(ImmigrantsState.Decline, immigrants.ImmigrantsState);
            yield return () => immigrants.Movement.Destination != BuildingsController.MainHeadquarter.GetClosestEntrance(immigrants.Position);
        }
    }
}
