/*
 * Checks what the info panel shows after three kinds of click. A selected squad shows a card per
 * member and a stance button that toggles between two stances. A bandit group opened from its car
 * shows the car's health. An expedition tile shows an unknown resource slot. Each scenario is an
 * iterator run by Play.Run that reaches private fields through Play.Get and reads
 * InfoPanelController.Instance.CurrentDisplayedPanel right after the click, with no wait in
 * between.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Expedition;
using GameInput;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Enemy;
using Gameplay.Vehicles;
using UI.Buttons;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class InfoPanelsTests
    {
        [Fact]
        public void ClickedSquadsPanelShowsItsMembersAndItsStanceButtonSwitchesTheSquadsStance() => Play.Run(SquadPanel);

        [Fact]
        public void ClickedExpeditionTilesPanelShowsItsUnknownResources() => Play.Run(TilePanel);

        [Fact]
        public void ClickedGroupsPanelShowsItsVehiclesHealthAtOnce() => Play.Run(GroupVehiclePanel);

        /// <summary>
        /// The squad comes from the scene's SquadsController; Single throws unless there is exactly
        /// one squad.
        /// </summary>
        private static IEnumerable<Func<bool>> SquadPanel()
        {
            yield return Play.Started;
            var squads = Object.FindObjectOfType<SceneContext>().Container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            // The panel is read straight after the click with no yielded wait. The cast fails if a
            // panel of another type is displayed.
            squads.OnSquadClicked(squad, null, false);
            var panel = (SquadPanelInfo)InfoPanelController.Instance.CurrentDisplayedPanel;
            Assert.Same(squad, panel.Squad);

            // A card for each member, each with the face that the drag of a member finds it by.
            SoldierPanel[] cards = panel.GetComponentsInChildren<SoldierPanel>().Where(c => c.HasCharacter).ToArray();
            // Both sides are ordered by instance ID, so cards and members are matched as sets
            // whatever order the cards appear in.
            Assert.Equal(squad.Characters.OrderBy(c => c.GetInstanceID()), cards.Select(c => c.Character).OrderBy(c => c.GetInstanceID()));
            Assert.All(cards, c => Assert.Same(c, c.GetComponentInChildren<SquadMemberFace>().SoldierPanel));

            // The stance button holds the squad's ground, and again lets it move at will.
            StancesSwitcher stance = ((StancesSwitcher[])Play.Get(Play.Get(panel, "stancesPresenter"), "switchers")).Single();
            var button = (UnityEngine.UI.Button)Play.Get(stance, "button");
            // Each click flips the stance. The first makes HoldYourGround active and MoveAtWill
            // inactive, and the second makes MoveAtWill active again.
            button.onClick.Invoke();
            Assert.True(squad.StancesHandler.IsActive(GroupStanceId.HoldYourGround));
            Assert.False(squad.StancesHandler.IsActive(GroupStanceId.MoveAtWill));
            button.onClick.Invoke();
            Assert.True(squad.StancesHandler.IsActive(GroupStanceId.MoveAtWill));
        }

        private static IEnumerable<Func<bool>> GroupVehiclePanel()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Group squad = container.Resolve<SquadsController>().Squads.Single();
            yield return Play.Frames(2);
            // The bandits are spawned 30 units along x from the squad with a sedan, and that car
            // is what gets clicked below.
            Group bandits = container.Resolve<GroupBuilder>().SpawnGroupAt(squad.Position + new Vector3(30, 0, 0),
                container.Resolve<GroupsConfig>().GetDraftByName("bandits"), 3, vehicleType: VehicleType.ve_sedan);
            yield return () => bandits.IsVisible();
            // Its car clicked, the group's panel shows the car's health before the car is ever hit.
            Vehicle car = bandits.VehicleHandler.Vehicle;
            // A primary release on the car leads to the owning group's panel, which the cast and
            // the Same check confirm.
            car.OnReleasedPrimary(CursorsManager.CurrentCursor);
            var panel = (GroupInfoPanel)InfoPanelController.Instance.CurrentDisplayedPanel;
            Assert.Same(bandits, panel.GetCurrentGroup());
            var bar = (ProgressBarTextValue)Play.Get(panel, "vehicleHpBar");
            // The expected texts are formatted with the same NumbersContainer helper, so the label
            // texts compare exactly.
            Assert.Equal(NumbersContainer.GetFloatAsString(car.Health.Hp), ((TMPro.TextMeshProUGUI)Play.Get(bar, "currentValueLabel")).text);
            Assert.Equal(NumbersContainer.GetFloatAsString(car.Health.MaxHp), ((TMPro.TextMeshProUGUI)Play.Get(bar, "maxValueLabel")).text);
        }

        private static IEnumerable<Func<bool>> TilePanel()
        {
            yield return Play.Started;
            var grid = Object.FindObjectOfType<ExpeditionGridController>();
            grid.SetExpeditionState(true);
            yield return () => ExpeditionView.Active;
            // First throws if no available tile is both scavengable and not yet scavenged.
            ExpeditionTilerTile tile = grid.AvailableExpeditionTiles.First(t => t.Scavengable && !t.IsScavenged());
            tile.Select();
            var panel = (ExpeditionTilePanelInfo)InfoPanelController.Instance.CurrentDisplayedPanel;
            Assert.Same(tile, panel.Tile);
            // The panel must be shown in the hierarchy, not merely assigned. In the check below,
            // ?. passes over resource panels that hold no crate instead of failing on them.
            Assert.True(panel.gameObject.activeInHierarchy);
            // Not yet searched, its storage shows one unknown slot.
            Assert.Contains(panel.GetComponentsInChildren<ResourcePanel>(), p => p.ResourceCrate?.ResourceID == ResourceID.res_unknown);
        }
    }
}
