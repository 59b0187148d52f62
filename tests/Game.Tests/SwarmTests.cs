/*
 * Spawns a swarm the way the night horde event does and places it on the player's group. It waits
 * until all its virtual groups have become infected groups, then checks there are two of them and
 * that they hold the same number of infected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Gameplay.Units;
using Gameplay.Units.Spawning;
using Gameplay.Units.Swarms;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SwarmTests
    {
        [Fact]
        public void SwarmOfInfectedBecomesInfectedGroupsInTheZone() => Play.Run(SwarmEntersTheZone);

        private static IEnumerable<Func<bool>> SwarmEntersTheZone()
        {
            yield return Play.Started;
            // What the night's horde event calls.
            Object.FindObjectOfType<SceneContext>().Container.Resolve<SwarmSpawner>().SpawnSwarm();
            var swarm = Object.FindObjectOfType<Swarm>();
            // The infected total is taken before any conversion, for comparison once the virtual
            // groups are gone.
            int infected = swarm.VirtualGroups.Sum(group => group.ICharacters.Count);
            // Its behaviour walks it into the zone.
            swarm.transform.position = Object.FindObjectsOfType<Group>().First(g => g.Fraction == Fraction.Player).Position;
            yield return () => swarm.VirtualGroups.Count == 0;
            Group[] hordes = Object.FindObjectsOfType<Group>().Where(g => g.Fraction == Fraction.Infected).ToArray();
            Assert.Equal(2, hordes.Length);
            // Equal sums mean no infected were lost or added when the virtual groups became real
            // ones.
            Assert.Equal(infected, hordes.Sum(g => g.Characters.Count));
        }
    }
}
