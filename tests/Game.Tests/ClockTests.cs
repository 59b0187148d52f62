using System;
using System.Collections.Generic;
using Controllers.Time;
using UI.Clock;
using UITools;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ClockTests
    {
        [Fact]
        public void ClockButtonsPauseAndSpeedTheGame() => Play.Run(PauseThenSpeedUp);

        private static void Click(object button)
        {
            ((EventTriggerComponent)Play.Get(button, "eventTrigger")).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        private static IEnumerable<Func<bool>> PauseThenSpeedUp()
        {
            yield return Play.Started;
            var panel = (TimeSpeedPanel)Play.Get(Object.FindObjectOfType<ClockUI>(), "timeSpeedPanel");
            Click(Play.Get(panel, "pauseBtn"));
            Assert.True(TimeController.IsPaused);
            Click(Play.Get(panel, "fastSpeedBtn"));
            Assert.False(TimeController.IsPaused);
            Assert.True(TimeSpeedContainer.IsCurrentSpeedFast());
        }
    }
}
