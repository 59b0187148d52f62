/*
 * Plays the first-HQ pick end to end on a loaded tile. The test waits for the HQ-adapt cursor,
 * points it at a building marked as a possible HQ, clicks, confirms the popup and waits until that
 * building is the HQ. Each yielded lambda is a condition the scene must reach before the later
 * steps run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DecisionPopup;
using GameInput;
using Gameplay.Buildings;
using UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FirstHqTests
    {
        [Fact]
        public void OnATileOffTheSuggestedListThePlayerPicksTheFirstHq() => Play.Run(PickFirstHq, "LoadTile_9405_12519");

        private static IEnumerable<Func<bool>> PickFirstHq()
        {
            yield return Play.Started;
            yield return () => CursorsManager.CurrentCursor is StartAdaptHqCursor;
            // While the player picks, the HQ tooltip asks for a building.
            var tooltip = UI.Tooltips.TooltipManager.Instance.GetTooltipByType<UI.ToolTipUIType.AdaptHqTooltip>();
            Assert.True(tooltip.gameObject.activeSelf);
            Building building = Object.FindObjectsOfType<Building>().First(b => b.FirstHqPossibility == FirstHqPossibility.CouldBe);
            // The pointer over the building, then a click on it.
            typeof(StartAdaptHqCursor).GetField("_activeBuildingUnderCursor", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(CursorsManager.CurrentCursor, building);
            CursorsManager.CurrentCursor.OnPressedPrimary();
            CursorsManager.CurrentCursor.OnReleasedPrimary(0.1f);
            // The confirm button is found by its text key. Single throws unless exactly one such
            // button exists.
            Object.FindObjectsOfType<DecisionButton>().Single(b => b.Settings.TextKeyId == "Code.popup_confirm").button.onClick.Invoke();
            yield return () => building.IsHq;
            // Once the pick is done, the cursor is back to the default one and the HQ tooltip is
            // hidden.
            Assert.IsType<DefaultGameCursor>(CursorsManager.CurrentCursor);
            Assert.False(tooltip.gameObject.activeSelf);
        }
    }
}
