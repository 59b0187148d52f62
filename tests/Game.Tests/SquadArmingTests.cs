/*
 * Two play-throughs, each run by Play.Run as a job in a game of its own, check how soldiers get
 * and lose weapons. One stocks the HQ, forms a squad there and checks that every member holds a
 * pistol and the stock has none left. The other drags one soldier's pistol to the ground outside
 * the HQ so the squad sets off, then, while it walks, drops the pistol on a second soldier's slot;
 * after arrival the second soldier holds it and no pistol crate lies on the ground.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Dragging;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Units;
using Gameplay.Units.Characters;
using UI.InfoPanels;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class SquadArmingTests
    {
        [Fact]
        public void SquadFormedAtTheHqTakesItsPistols() => Play.Run(ArmASquad);

        [Fact]
        public void WeaponDraggedOffASoldierToTheGroundIsNotDroppedIfHandedToAnotherOnTheWay() => Play.Run(DropASwappedWeapon);

        private static IEnumerable<Func<bool>> ArmASquad()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            ResourcesContainer stockroom = BuildingsController.MainHeadquarter.ResourcesContainer;
            // The squad draws its pistols from this stock, so the count is expected back at 0 once
            // the squad is formed.
            stockroom.AddResource(ResourceID.eq_pistol, 4);
            stockroom.AddResource(ResourceID.res_ammo, 10);
            // What the HQ panel's new-squad button makes.
            Group squad = container.Resolve<SquadsCreator>().TransformCiviliansToSquadAtBuilding(BuildingsController.MainHeadquarter);
            Assert.All(squad.Characters, c => Assert.Equal(ResourceID.eq_pistol, c.ItemsContainer.WeaponHandler.Weapon.ResourceType));
            Assert.Equal(0, stockroom.GetResourceQuantity(ResourceID.eq_pistol));
        }

        private static IEnumerable<Func<bool>> DropASwappedWeapon()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var squads = container.Resolve<SquadsController>();
            Group squad = squads.Squads.Single();
            yield return () => squad.IsInsideEnterable();
            Character first = squad.Characters[0], second = squad.Characters[1];
            first.ItemsContainer.WeaponHandler.AssignWeapon(ResourceID.eq_pistol, false);
            squads.OnSquadClicked(squad, null, false);
            // Ordering by "is the second soldier" sorts false before true, so slots[0] is the
            // first soldier's weapon slot and slots[1] the second's.
            ResourcePanel[] slots = InfoPanelController.Instance.CurrentDisplayedPanel.GetComponentsInChildren<SoldierPanel>()
                .Where(c => c.Character == first || c.Character == second).OrderBy(c => c.Character == second)
                .Select(c => (ResourcePanel)Play.Get(c, "_weapon")).ToArray();

            // The first soldier's pistol dragged from its slot to the ground outside the HQ: the squad goes there.
            Building hq = BuildingsController.MainHeadquarter;
            Vector3 entrance = hq.GetEntrances()[0];
            // The pointer goes 20 units past the first entrance, along the line from the HQ's
            // centre outward: with the HQ at (0,0,0) and the entrance at (10,0,0), the point is
            // (30,0,0).
            Input.mousePosition = Cameras.GameCamera.Active.UnityCamera.WorldToScreenPoint(entrance + (entrance - hq.transform.position).normalized * 20f);
            slots[0].DragCaller.OnPointerDown(new PointerEventData(EventSystem.current));
            slots[0].DragCaller.OnPointerUp(new PointerEventData(EventSystem.current));
            yield return () => squad.OrdersHandlers.CurrentOrder != null;
            bool arrived = false;
            // The handler is hooked on this order itself, because CurrentOrder may already be null
            // or another order when the squad arrives.
            squad.OrdersHandlers.CurrentOrder.OnCompleted += _ => arrived = true;
            // On the way, the pistol is dragged on to the second soldier's slot, as the drag's end finds it under the pointer.
            yield return () => squad.Movement.IsAnyCharacterMoving();
            new DragStrategyApplier().UseDragStrategy(slots[0].DragCaller.CreateDragData(),
                new List<RaycastResult> { new() { gameObject = slots[1].gameObject }, new() { gameObject = slots[1].transform.parent.gameObject } });
            yield return () => arrived;
            // No copy of the pistol lies on the ground; the second soldier still holds it.
            Assert.Equal(ResourceID.eq_pistol, second.ItemsContainer.WeaponHandler.Weapon.ResourceType);
            Assert.DoesNotContain(container.Resolve<ResourcesController>().Resources.Values, r => r.ResourceCrate.ResourceID == ResourceID.eq_pistol);
        }
    }
}
