/*
 * Checks in a played game that the scavenge layer button opens its filter buttons, that a filter
 * can be switched off, and that a second press hides the filters again. After the one wait for the
 * game to start, every later check runs in that same frame, because the job yields no further
 * step.
 */
using System;
using System.Collections.Generic;
using Gameplay.MapLayers;
using ScriptableObjectScripts.UI;
using UI.ViewLayers;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PoiFiltersTests
    {
        [Fact]
        public void ScavengeButtonShowsThePoiFiltersWhichSwitchOff() => Play.Run(UseFilters);

        private static IEnumerable<Func<bool>> UseFilters()
        {
            yield return Play.Started;
            // The cast makes the job fail with InvalidCastException if the scavenge group's button
            // is not a filtering one.
            var scavenge = (FilterPoiLayerGroupButton)Object.FindObjectOfType<OpenLayersButton>().GetButton(ViewLayerGroupId.ScavengeGroup);
            // Play.Get reads the field by name and walks base types; if the name is not found, it
            // throws MissingMemberException.
            var filters = (GameObject)Play.Get(scavenge, "filtersButtonsContainer");
            Assert.False(filters.activeSelf);
            scavenge.Button.onClick.Invoke();
            Assert.True(ViewLayersController.ViewLayersData.IsLayerGroupActive(ViewLayerGroupId.ScavengeGroup));
            Assert.True(filters.activeSelf);
            // One filter a configured archetype, on at start; a click switches it off.
            FilterPoiTypeButton[] buttons = filters.GetComponentsInChildren<FilterPoiTypeButton>();
            Assert.Equal(2, buttons.Length);
            // buttons[0] is the first filter button in hierarchy order.
            buttons[0].Button.onClick.Invoke();
            Assert.False((bool)Play.Get(buttons[0], "_isSelected"));
            scavenge.Button.onClick.Invoke();
            Assert.False(filters.activeSelf);
        }
    }
}
