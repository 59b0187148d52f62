using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using GameInput;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using UI;
using UI.AreaWork;
using UI.Clock;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class GatheringTests
    {
        [Fact]
        public void GatheringInAnAreaBringsItsResourcesToTheStockroom() => Play.Run(GatherRubble);

        private static IEnumerable<Func<bool>> GatherRubble()
        {
            yield return Play.Started;
            ResourcesContainer stock = BuildingsController.MainHeadquarter.ResourcesContainer;
            var menu = Object.FindObjectOfType<AreaWorkMenuCanvas>();
            menu.AreaWorkButton.Button.onClick.Invoke();
            var gatherAll = ((AreaWorkGatherButton[])Play.Get(Play.Get(menu, "_areaWorkOptionsPanel"), "_areaWorkGatherButtons"))[0];
            gatherAll.Button.onClick.Invoke();
            var cursor = (AreaWorkCursor)CursorsManager.CurrentCursor;

            // The dragged box selects the heaps of rubble by the HQ's street, as its overlap query would.
            var selector = (AreaWorkObjectsSelector)Play.Get(cursor, "_areaWorkObjectsSelector");
            List<GatherableObject> heaps = Object.FindObjectsOfType<GatherableObject>()
                .OrderBy(g => (g.transform.position - BuildingsController.MainHeadquarter.transform.position).magnitude).Take(3).ToList();
            heaps.ForEach(heap => Play.Call(selector, "SelectObject", heap.gameObject));
            cursor.OnReleasedPrimary(0.5f);

            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            yield return () => stock.GetResourceQuantity(ResourceID.res_bricks) >= 3f;
            Assert.Equal(3f, stock.GetResourceQuantity(ResourceID.res_bricks));
        }
    }
}
