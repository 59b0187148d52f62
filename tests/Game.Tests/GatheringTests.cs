/*
 * Plays an area gather. The pointer at the screen edges scrolls the camera until the two rubble
 * heaps nearest the main HQ are well inside the view. The area-work menu's first gather button
 * then switches to the area cursor, a dragged box selects both heaps, and time runs fast until the
 * HQ's stock holds their bricks. The heaps' screen points for the drag are taken only after the
 * view check passes, so the box matches the framing that was checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cameras;
using Controllers;
using GameInput;
using Gameplay.GameResources;
using Gameplay.ObjectOnMap;
using Gameplay.Units.Workers.WorkSystem.AreaWorkSystem;
using UI;
using UI.AreaWork;
using UI.Clock;
using UnityEngine;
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
            GameCamera camera = GameCamera.Active;

            // The two heaps of rubble nearest the HQ, by its street, are brought into view with the pointer at the screen's
            // left edge, then at its bottom edge.
            List<GatherableObject> heaps = Object.FindObjectsOfType<GatherableObject>()
                .OrderBy(g => (g.transform.position - BuildingsController.MainHeadquarter.transform.position).magnitude).Take(2).ToList();
            Input.mousePosition = new Vector3(0f, Screen.height / 2f, 0f);
            // With the pointer at the left edge, the camera scrolls until it is at or past the
            // mean x of the heaps.
            yield return () => camera.transform.position.x <= heaps.Average(heap => heap.transform.position.x);
            Input.mousePosition = new Vector3(Screen.width / 2f, 0f, 0f);
            // Waits until both heaps are in front of the camera (z > 0) and at least 100 pixels
            // from every screen edge, so the box's 60-pixel margin below stays on screen.
            yield return () => heaps.Select(heap => camera.UnityCamera.WorldToScreenPoint(heap.transform.position))
                .All(p => p.z > 0f && p.x > 100f && p.x < Screen.width - 100f && p.y > 100f && p.y < Screen.height - 100f);

            var menu = Object.FindObjectOfType<AreaWorkMenuCanvas>();
            menu.AreaWorkButton.Button.onClick.Invoke();
            // Gather button 0 of the options panel is used. Pressing it must make CurrentCursor an
            // AreaWorkCursor, or the cast on the next line throws.
            var gatherAll = ((AreaWorkGatherButton[])Play.Get(Play.Get(menu, "_areaWorkOptionsPanel"), "_areaWorkGatherButtons"))[0];
            gatherAll.Button.onClick.Invoke();
            var cursor = (AreaWorkCursor)CursorsManager.CurrentCursor;

            // A box dragged over both heaps selects them by its overlap query.
            List<Vector3> onScreen = heaps.Select(heap => camera.UnityCamera.WorldToScreenPoint(heap.transform.position)).ToList();
            // The box corners lie 60 pixels beyond the outermost heap points on both axes, so both
            // heaps fall inside it.
            Input.mousePosition = new Vector3(onScreen.Min(p => p.x) - 60f, onScreen.Min(p => p.y) - 60f, 0f);
            cursor.OnPressedPrimary();
            Input.mousePosition = new Vector3(onScreen.Max(p => p.x) + 60f, onScreen.Max(p => p.y) + 60f, 0f);
            // The hold after the press updates the box, and the selection is read before the
            // release.
            cursor.OnHoldPrimary(0.3f);
            var selector = (AreaWorkObjectsSelector)Play.Get(cursor, "_areaWorkObjectsSelector");
            Assert.Equal(2, selector.SelectedObjects.Count);
            // With a count of 2 and nothing left over from the heaps, the selection is exactly
            // those two heaps.
            Assert.Empty(heaps.Except(selector.SelectedObjects.Cast<GatherableObject>()));
            cursor.OnReleasedPrimary(0.5f);

            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            // After the wait the quantity must be exactly 2, not more.
            yield return () => stock.GetResourceQuantity(ResourceID.res_bricks) >= 2f;
            Assert.Equal(2f, stock.GetResourceQuantity(ResourceID.res_bricks));
        }
    }
}
