/*
 * Plays a session and drives the same view layer switch that the game keys controller holds. It
 * checks that the UI group toggles the building menu, the building icons and the squad marker off
 * and back on. It checks that the labels group turns on the labels layer without removing map
 * place icons, and that hovering the labels group button shows a tooltip reading "Labels". Private
 * fields are read by name through Play.Get, so renaming them breaks the test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.MapLayers;
using ScriptableObjectScripts.UI;
using TMPro;
using UI;
using UI.MapIcons;
using UI.Tooltips;
using UI.ViewLayers;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class ViewLayersTests
    {
        [Fact]
        public void ViewLayerKeysHideAndShowTheUiAndLabelsAndTheLayerButtonsNameThem() => Play.Run(ToggleLayers);

        private static IEnumerable<Func<bool>> ToggleLayers()
        {
            yield return Play.Started;
            BuildingMenuCanvas buildingMenu = Object.FindObjectOfType<BuildingMenuCanvas>();
            // Waits for the building menu to be active so that the first toggle has something to
            // hide.
            yield return () => buildingMenu.gameObject.activeSelf;
            // What the ToggleUI and ToggleLabels keys call.
            var keyboards = (Dictionary<Type, GameInput.KeyboardControllerBase>)Play.Get(
                Zenject.ProjectContext.Instance.Container.Resolve<GameInput.KeyboardControllersManager>(), "_keyboards");
            // Taken from the game keys controller's private field so that the test uses the very
            // instance the keys act on.
            var layers = (ViewLayerSwitch)Play.Get(keyboards[typeof(GameKeysController)], "_scavengeViewLayerSwitch");
            // The UI layers hold the building icons and the squad's marker.
            int buildingIcons = Object.FindObjectsOfType<StructureIcon>().Length;
            // At least one building icon is needed; otherwise the later count comparison would
            // prove nothing.
            Assert.NotEqual(0, buildingIcons);
            Component squadMarker = (Component)Play.Get(Object.FindObjectOfType<Gameplay.Units.Group>().Pointer, "_billboard");
            // Two switches of the same group are expected to turn it off and then back on,
            // restoring the original icon count.
            layers.SwitchLayerView(ViewLayerGroupId.UIGroup);
            Assert.False(buildingMenu.gameObject.activeSelf);
            Assert.False(ViewLayersController.ViewLayersData.IsSpecificLayerActive(SpecificViewLayerType.SquadsIconLayer));
            Assert.Empty(Object.FindObjectsOfType<StructureIcon>());
            Assert.False(squadMarker.gameObject.activeSelf);
            layers.SwitchLayerView(ViewLayerGroupId.UIGroup);
            Assert.True(buildingMenu.gameObject.activeSelf);
            Assert.Equal(buildingIcons, Object.FindObjectsOfType<StructureIcon>().Length);
            Assert.True(squadMarker.gameObject.activeSelf);

            // The labels come on; the map's places stay.
            layers.SwitchLayerView(ViewLayerGroupId.LabelsGroup);
            Assert.True(ViewLayersController.ViewLayersData.IsSpecificLayerActive(SpecificViewLayerType.LabelsLayer));
            Assert.NotEmpty(Object.FindObjectsOfType<PoiMapIcon>());

            // The pointer over the labels button names its layer.
            ViewLayerGroupButton button = Object.FindObjectsOfType<ViewLayerGroupButton>().First(b => b.ViewLayerGroupId == ViewLayerGroupId.LabelsGroup);
            var pointer = (EventTriggerComponent)Play.Get(Play.Get(button, "tooltip"), "eventTriggerComponent");
            // Sends a synthetic pointer-enter to the tooltip's event trigger. The next condition
            // waits for the tooltip to become active before its text is read.
            pointer.OnPointerEnter(new PointerEventData(EventSystem.current));
            var tooltip = TooltipManager.Instance.GetTooltipByType<SimpleTooltip>();
            yield return () => tooltip.gameObject.activeSelf;
            Assert.Equal("Labels", ((TextMeshProUGUI)Play.Get(tooltip, "desc")).text);
        }
    }
}
