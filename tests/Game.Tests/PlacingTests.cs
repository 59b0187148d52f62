/*
 * Play-mode test that drags out a palisade wall, then places a gate on it, a tower and a farm,
 * using the building menu and a GameCursor fed with pointer positions. It checks that the gate
 * sits on the wall, that all four start in Constructing and finish under fast time, and that the
 * farm collects food rations. Pick, Put and Placed are internal helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using GameInput;
using Gameplay.GameResources;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Farmlands;
using Gameplay.Rebuilding.Gates;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Rebuilding.Towers;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Utils.Geometry;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class PlacingTests
    {
        [Fact]
        public void AWallAGateOnItATowerAndAFarmlandArePlacedAndBuiltAndTheFarmlandGrowsFood() => Play.Run(PlaceFour);

        private static IEnumerable<Func<bool>> PlaceFour()
        {
            yield return Play.Started;
            Vector3 front = BuildingsController.MainHeadquarter.transform.position + new Vector3(0f, 0f, 40f);

            GameCursor cursor = Pick("defence", "bld_wooden_palisade");
            Point(front);
            // The wall is pressed at front, held while the pointer moves 5 units along x, and
            // released; a secondary press follows, as in Put.
            cursor.OnUpdate();
            cursor.OnPressedPrimary();
            Point(front + new Vector3(5f, 0f, 0f));
            cursor.OnHoldPrimary(0.5f);
            cursor.OnHoldPrimary(0.55f);
            cursor.OnReleasedPrimary(0.55f);
            cursor.OnPressedSecondary();
            // The gate is aimed 2.2 units along the new wall and 0.3 to one side of it.
            Put(Pick("defence", "bld_gate"), front + new Vector3(2.2f, 0f, 0.3f));
            Put(Pick("defence", "bld_tower"), front + new Vector3(10f, 0f, 0f));
            Put(Pick("farms", "bld_farm"), front + new Vector3(-30f, 0f, 0f));
            yield return Play.Frames(1);

            // The gate snapped to the wall, which no longer runs through it.
            Gate gate = Placed<Gate>();
            Assert.NotNull(gate.PlacedOnWall);
            Assert.DoesNotContain(Object.FindObjectsOfType<Wall>(), w => Distance.PointSegment(gate.Segment.Center, w.Segment) < 0.1f);

            var placed = new Structure[] { Placed<Wall>(), gate, Placed<Tower>(), Placed<Farmland>() };
            Assert.All(placed, s => Assert.Equal(StructureStateType.Constructing, s.StateMachine.CurrentState.StateType));
            ((UI.Clock.TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            yield return () => placed.All(s => s.IsDone);

            // The farm's worker grows food at the day's temperature.
            yield return () => placed[3].ResourcesContainer.GetResourceQuantity(ResourceID.res_food_rations) > 0;
        }

        /// <summary>
        /// Opens the building window, clicks the section button and then the building's button by
        /// Id, and returns the cursor the manager then holds, cast to GameCursor.
        /// </summary>
        internal static GameCursor Pick(string section, string id)
        {
            Object.FindObjectOfType<BuildingMenuCanvas>().ShowBuildingWindowBtn.onClick.Invoke();
            Click("Code.buildingMenu.MainSectionButtons_" + section);
            Click(id);
            return (GameCursor)CursorsManager.CurrentCursor;
        }

        private static void Click(string id)
        {
            // The search includes inactive buttons; First throws if no button has that Id.
            Object.FindObjectsOfType<ButtonWithIcon>(true).First(b => b.Id == id).EventTriggerComponent
                .OnPointerClick(new PointerEventData(EventSystem.current));
        }

        /// <summary>
        /// Uses the same steps as the wall but releases after 0.1 without moving, so a single
        /// object is placed at the given point.
        /// </summary>
        internal static void Put(GameCursor cursor, Vector3 at)
        {
            Point(at);
            cursor.OnUpdate();
            cursor.OnPressedPrimary();
            cursor.OnReleasedPrimary(0.1f);
            cursor.OnPressedSecondary();
        }

        private static void Point(Vector3 world)
        {
            // Moves the pointer to the screen point where the active game camera shows the given
            // world point.
            Input.mousePosition = Cameras.GameCamera.Active.UnityCamera.WorldToScreenPoint(world);
        }

        internal static T Placed<T>() where T : Structure
        {
            // Skips structures still in the Placing or Empty state and returns the first structure
            // of type T that is in any other state.
            return Object.FindObjectsOfType<T>().First(s => s.StateMachine.CurrentState.StateType != StructureStateType.Placing
                && s.StateMachine.CurrentState.StateType != StructureStateType.Empty);
        }
    }
}
