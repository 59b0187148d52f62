/*
 * Plays the game scene through its UI to check abandoned buildings. The three adaptable buildings
 * nearest the headquarters are picked. The first two become Houses through the building menu, the
 * adapt cursor and AdaptController, and the third is deconstructed from its info panel. The test
 * is an iterator of conditions handed to Play.Run, and the code after each yield runs only when
 * Play.Run resumes the iterator. So the asserts after the long wait check finished building work,
 * the stock holding the deconstruction bricks, the added living capacity, residents and a positive
 * LivingQuarters mood modifier. Last, the first House is deadapted and the test waits for it to be
 * abandoned again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using GameInput;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Mood;
using Gameplay.Rebuilding.StateMachine;
using UI;
using UI.Clock;
using UnityEngine.EventSystems;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class AbandonedBuildingsTests
    {
        [Fact]
        public void TwoBuildingsAdaptedAsHousesTakeInCitizensAndAThirdIsDeconstructedIntoTheStock() => Play.Run(AdaptTwoDeconstructOne);

        private static IEnumerable<Func<bool>> AdaptTwoDeconstructOne()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            var buildings = container.Resolve<BuildingsController>();
            Building hq = BuildingsController.MainHeadquarter;
            // Sorted by distance to the headquarters, so near[0] is the closest adaptable
            // building; the steps below index near[2], so the map needs at least three such
            // buildings.
            List<Building> near = Object.FindObjectsOfType<Building>().Where(b => b.CanAdapt)
                .OrderBy(b => (b.transform.position - hq.transform.position).magnitude).Take(3).ToList();
            // Capacity before any adapting, the baseline to which the final assert adds the two
            // Houses.
            int capacity = buildings.GetLivingQuartersCapacity();

            // The House from the building menu, the adapt cursor released with the pointer over the first building, then what
            // its click on the second calls.
            Object.FindObjectOfType<BuildingMenuCanvas>().ShowBuildingWindowBtn.onClick.Invoke();
            Click("Code.buildingMenu.MainSectionButtons_buildings");
            Click("House");
            // After the House button the current cursor is the adapt cursor. Its draft field, read
            // through Play.Get by name, is the House draft that is later passed to StartFullAdapt
            // and used for the capacity sum.
            var cursor = (StartAdaptCursor)CursorsManager.CurrentCursor;
            var house = (PlaceableObjectDraft)Play.Get(cursor, "_placeableObjectDraftTypeToAdapt");
            // Puts the mouse over the first building's screen position, so the cursor's release
            // acts on that building.
            UnityEngine.Input.mousePosition = Cameras.GameCamera.Active.UnityCamera.WorldToScreenPoint(near[0].transform.position);
            cursor.OnReleasedPrimary(0f);
            container.Resolve<AdaptController>().StartFullAdapt(near[1], house);
            cursor.OnPressedSecondary();
            Assert.All(near.Take(2), b => Assert.Equal(StructureStateType.Constructing, b.StateMachine.CurrentState.StateType));

            // The third building's panel, and its Deconstruct button: its materials go to the stock.
            ResourcesContainer stock = hq.ResourcesContainer;
            // Expected bricks are the current stock plus the value of the single entry that the
            // deconstruction profit lists, and that entry's key is not checked. Single throws if
            // the profit lists no entry or several. For example, 20 in stock and a profit of 15
            // expect 35.
            float bricks = stock.GetResourceQuantity(ResourceID.res_bricks) + near[2].GetPossibleDeconstructionProfit().Single().Value;
            near[2].OnReleasedPrimary(CursorsManager.CurrentCursor);
            // The button map is read from the footer of the panel now displayed, through two
            // Play.Get steps by field name.
            var buttons = (Dictionary<ButtonType, UnityEngine.UI.Button>)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "footer"), "_buttons");
            buttons[ButtonType.Deconstruct].onClick.Invoke();

            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            // The >= lets the wait end as soon as enough bricks have arrived; the exact amount is
            // asserted just after, so an overshoot fails there instead of stalling the wait.
            yield return () => near[0].IsDone && near[1].IsDone && near[2].StateMachine.CurrentState.StateType == StructureStateType.Rubble
                && stock.GetResourceQuantity(ResourceID.res_bricks) >= bricks;
            Assert.All(near.Take(2), b => Assert.Equal("House", b.Draft.Id));
            Assert.Equal(bricks, stock.GetResourceQuantity(ResourceID.res_bricks));
            // Each House adds GetLivingCapacity of its volume at factor 1 to the baseline. For
            // example, a baseline of 40 and Houses of 12 and 18 expect 70.
            Assert.Equal(capacity + near.Take(2).Sum(b => house.GetLivingCapacity(b.Volume, 1f)), buildings.GetLivingQuartersCapacity());

            // Citizens move into the houses, which lifts the mood.
            Assert.Contains(near.Take(2), b => b.LivingCitizens.Count > 0);
            // Single also requires exactly one modifier with the LivingQuarters id.
            Assert.True(container.Resolve<MoodController>().MoodModifiers.Single(m => m.MoodModifierId == "LivingQuarters").ModifierValue > 0f);

            // The first House's panel, and its Deadapt button: the building is abandoned again.
            near[0].OnReleasedPrimary(CursorsManager.CurrentCursor);
            // Read again from the panel displayed after the House is clicked, rather than reused
            // from the deconstructed building's panel.
            buttons = (Dictionary<ButtonType, UnityEngine.UI.Button>)Play.Get(Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "footer"), "_buttons");
            buttons[ButtonType.Deadapt].onClick.Invoke();
            yield return () => near[0].StateMachine.CurrentState.StateType == StructureStateType.Abandoned;
        }

        /// <summary>
        /// Looks the button up by its Id among all ButtonWithIcon objects, inactive ones included
        /// because of the true argument. It then sends its event trigger a pointer click on the
        /// current EventSystem. First throws if no button has that id.
        /// </summary>
        private static void Click(string id)
        {
            Object.FindObjectsOfType<ButtonWithIcon>(true).First(b => b.Id == id).EventTriggerComponent
                .OnPointerClick(new PointerEventData(EventSystem.current));
        }
    }
}
