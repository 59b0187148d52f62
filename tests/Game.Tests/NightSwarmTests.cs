using System;
using System.Collections.Generic;
using Controllers.Time;
using EventsSystem;
using Gameplay.Units.Swarms;
using MapOperator.Runtime.Utils.Extensions;
using Opencoding.CommandHandlerSystem;
using UI.Clock;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class NightSwarmTests
    {
        [Fact]
        public void AtNightASwarmSpawnsFromTheSwarmDataAndHeadsForTheZoneInTheDarkenedFog() => Play.Run(SwarmAtNight);

        private static IEnumerable<Func<bool>> SwarmAtNight()
        {
            yield return Play.Started;
            // The tile was loaded by the console's LoadTile, which turns the events off; a game started from the menu has them on.
            Object.FindObjectOfType<EventsSystemController>().SetActive(true, false);
            var speeds = (TimeSpeedPanel)Play.Get(Object.FindObjectOfType<ClockUI>(), "timeSpeedPanel");
            ((EventTriggerComponent)Play.Get(Play.Get(speeds, "fastSpeedBtn"), "eventTrigger")).OnPointerClick(new PointerEventData(EventSystem.current));
            Assert.False(TimeController.IsNight());
            Swarm swarm = null;
            yield return () => (swarm = Object.FindObjectOfType<Swarm>()) != null;
            Assert.True(TimeController.IsNight());
            Assert.Equal(2, swarm.VirtualGroups.Count);
            Assert.All(swarm.VirtualGroups, group => Assert.Equal("inf_human", group.Draft.name));
            // Its tree takes it toward the zone by night.
            Vector3 centre = MapEssentials.Map.RawBound.center.ToVector3XZ();
            float start = (swarm.transform.position - centre).magnitude;
            yield return () => (swarm.transform.position - centre).magnitude < start - 50;
            Assert.True(TimeController.IsNight());
            // The fog has turned to its night colour; the console's SwitchFogOfWar false takes the fog of war away.
            Assert.InRange(VolumetricFogAndMist.VolumetricFog.instance.color.r, 0.1f, 0.2f);
            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("SwitchFogOfWar false"));
            Assert.False(((GameObject)Play.Get(Object.FindObjectOfType<Controllers.FogOfWarController>(), "_fogEdgeMeshObj")).activeSelf);
        }
    }
}
