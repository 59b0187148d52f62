/*
 * Drives the started game through Play.Run, which waits on each condition the iterator yields.
 * Between those waits the test clicks the clock's pause and fast buttons, hovers its tooltip and
 * sets the hour by hand. Private fields are reached through Play.Get by name, so renaming any of
 * them breaks this test.
 */
using System;
using System.Collections.Generic;
using Controllers.Time;
using TMPro;
using UI.Clock;
using UI.Tooltips;
using UITools;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ClockTests
    {
        [Fact]
        public void ClockButtonsPauseAndSpeedTheGameAndItsTooltipShowsTheDate() => Play.Run(PauseThenSpeedUp);

        /// <summary>
        /// Simulates a click by calling OnPointerClick directly on the button's eventTrigger
        /// member.
        /// </summary>
        private static void Click(object button)
        {
            ((EventTriggerComponent)Play.Get(button, "eventTrigger")).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        private static IEnumerable<Func<bool>> PauseThenSpeedUp()
        {
            yield return Play.Started;
            var clock = Object.FindObjectOfType<ClockUI>();
            var panel = (TimeSpeedPanel)Play.Get(clock, "timeSpeedPanel");
            var paused = (SpeedPanelPausedHandler)Play.Get(panel, "pausedBottom");
            // Pausing sets the static pause flag and shows the paused-bottom handler. Fast speed
            // then clears the pause and hides that handler again.
            Click(Play.Get(panel, "pauseBtn"));
            Assert.True(TimeController.IsPaused);
            Assert.True(paused.isActiveAndEnabled);
            Click(Play.Get(panel, "fastSpeedBtn"));
            Assert.False(TimeController.IsPaused);
            Assert.True(TimeSpeedContainer.IsCurrentSpeedFast());
            Assert.False(paused.gameObject.activeSelf);

            // The pointer over the clock shows the date with the day's sunrise and sunset, and leaving it hides them.
            var trigger = ((TooltipTriggerUI[])Play.Get(clock, "tooltipTriggerUI"))[0];
            var pointer = (EventTriggerComponent)Play.Get(trigger, "eventTriggerComponent");
            pointer.OnPointerEnter(new PointerEventData(EventSystem.current));
            var tooltip = TooltipManager.Instance.GetTooltipByType<SimpleDescTooltipWithIdAsText>();
            // The tooltip text is read only once its object has turned active, however many frames
            // that takes.
            yield return () => tooltip.gameObject.activeSelf;
            string date = ((TextMeshProUGUI)Play.Get(tooltip, "desc")).text;
            Assert.StartsWith("Date: ", date);
            Assert.Contains("Sunrise: ", date);
            pointer.OnPointerExit(new PointerEventData(EventSystem.current));
            Assert.False(tooltip.gameObject.activeSelf);

            // An hour set by hand relights the map at once: full shadows at noon, none at midnight.
            var time = Object.FindObjectOfType<SceneContext>().Container.Resolve<TimeController>();
            var sun = Object.FindObjectOfType<LightController>().Light;
            // SetHour relights the map within the same call, so shadow strength reads 1 at noon
            // and 0 at midnight with no frame in between.
            time.SetHour(12);
            Assert.Equal(1f, sun.shadowStrength);
            time.SetHour(0);
            Assert.Equal(0f, sun.shadowStrength);
        }
    }
}
