/*
 * Clicks the main headquarters and then an abandoned building in the running game, and checks that
 * the info panel controller shows the clicked structure each time. The headquarters opens the new
 * structure panel with its storage, living quarters and integrity modules active. The abandoned
 * building's panel must have the living quarters module inactive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using GameInput;
using Gameplay.Buildings;
using UI.InfoPanels;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class BuildingPanelTests
    {
        [Fact]
        public void ClickingABuildingOpensItsPanelWithItsModules() => Play.Run(ClickBuildings);

        private static IEnumerable<Func<bool>> ClickBuildings()
        {
            yield return Play.Started;
            Building hq = BuildingsController.MainHeadquarter;
            hq.OnReleasedPrimary(CursorsManager.CurrentCursor);
            var panel = (NewStructurePanelInfo)InfoPanelController.Instance.CurrentDisplayedPanel;
            Assert.Same(hq, panel.Structure);
            Assert.True(panel.gameObject.activeSelf);
            Assert.True(Module(panel, "storagePanel").activeSelf);
            Assert.True(Module(panel, "livingQuartersPanel").activeSelf);
            Assert.True(((Component)Play.Get(Play.Get(panel, "header"), "integrityPanel")).gameObject.activeSelf);

            // Picks the first building whose draft id is bld_abandoned; First throws if the map
            // has none.
            Building abandoned = Object.FindObjectsOfType<Building>().First(b => b.Draft.Id == "bld_abandoned");
            abandoned.OnReleasedPrimary(CursorsManager.CurrentCursor);
            Assert.Same(abandoned, InfoPanelController.Instance.CurrentDisplayedPanel.Structure);
            // Checks the module on the panel object cast for the headquarters, so this assumes the
            // abandoned building is shown in that same panel.
            Assert.False(Module(panel, "livingQuartersPanel").activeSelf);
        }

        /// <summary>
        /// Reads the panel's field by name through Play.Get and casts it to Component, which throws
        /// if the field holds anything else.
        /// </summary>
        private static GameObject Module(SpecificPanelInfo panel, string name) => ((Component)Play.Get(panel, name)).gameObject;
    }
}
