/*
 * Two play-throughs drive the HQ's stockroom with console commands and panel clicks. The first
 * adds cans by cheat and checks the resource bar's text. It then runs the clock fast and checks
 * that rations and cans together stay at 70 until the last hour and drop once the day turns. After
 * that, it assigns a worker through the HQ panel and waits for cans to turn into rations. The
 * second adds a cost modifier to the rations recipe and checks that the cost rises only once its
 * content is unlocked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using GameInput;
using Gameplay.GameResources;
using Opencoding.CommandHandlerSystem;
using TMPro;
using UI;
using UI.Clock;
using UI.InfoPanels;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class StockroomTests
    {
        [Fact]
        public void AddedResourcesShowInTheStockroomAndFoodIsEatenAtTheConsumingHour() => Play.Run(StockAndEat);

        private static IEnumerable<Func<bool>> StockAndEat()
        {
            yield return Play.Started;
            ResourcesContainer stock = BuildingsController.MainHeadquarter.ResourcesContainer;
            Assert.Equal(60f, stock.GetResourceQuantity(ResourceID.res_food_rations));

            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            // Play.Frames(3) is first polled in the frame it is yielded and turns true on its
            // fourth poll, so the next command runs three frames after the cheats are enabled.
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("AddResourcesToHq res_cans 10"));
            Assert.Equal("10", Shown(ResourceID.res_cans));
            Assert.Equal("40", Shown(ResourceID.res_wood));

            ((TimeSpeedSetter)Play.Get(Object.FindObjectOfType<TimePanelCanvas>(), "_timeSpeedSetter")).SetFastSpeed();
            int day = TimeController.Day;
            // Until the last hour the food total is the 60 starting rations plus the 10 cans
            // added, 70; once Day moves past the day read above, the total must be below that.
            yield return () => TimeController.Hour > 23f;
            Assert.Equal(70f, Food(stock));
            yield return () => TimeController.Day > day;
            Assert.True(Food(stock) < 70f);

            // A worker assigned from the HQ's panel turns its cans into rations.
            BuildingsController.MainHeadquarter.OnReleasedPrimary(CursorsManager.CurrentCursor);
            var workers = (WorkersCountChanger)Play.Get(InfoPanelController.Instance.CurrentDisplayedPanel, "workersPanel");
            ((Button)Play.Get(workers, "addWorkerBtn")).onClick.Invoke();
            Assert.Single(BuildingsController.MainHeadquarter.ProductionWork.Workers);
            float rations = stock.GetResourceQuantity(ResourceID.res_food_rations);
            float cans = stock.GetResourceQuantity(ResourceID.res_cans);
            // The step waits until rations rise above their level when the worker was added; the
            // cans read at that time must then have fallen.
            yield return () => stock.GetResourceQuantity(ResourceID.res_food_rations) > rations;
            Assert.True(stock.GetResourceQuantity(ResourceID.res_cans) < cans);
        }

        [Fact]
        public void AProductionCycleCostsTheUnlockedCostModifiersItShows() => Play.Run(CostWithModifier);

        private static IEnumerable<Func<bool>> CostWithModifier()
        {
            yield return Play.Started;
            // The HQ's rations take one can a cycle, and two more once the emblem is unlocked.
            ProductionData rations = BuildingsController.MainHeadquarter.ProductionWork.ProductionData;
            rations.cost[0].resourceModificators.Add(JsonUtility.FromJson<ModificatorDataPart>("{\"id\":\"emblem\",\"value\":2}"));
            // While the emblem is locked, the added modifier leaves the cycle cost at the base one
            // can.
            Assert.Equal(1, rations.GetCycleCost()[ResourceID.res_cans]);

            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("UnlockContent emblem"));
            // Once unlocked, the shown cost and the cycle cost are both the base 1 plus the
            // modifier's 2.
            Assert.Equal(3f, rations.GetCostPairs()[0].Value);
            Assert.Equal(3, rations.GetCycleCost()[ResourceID.res_cans]);
        }

        /// <summary>
        /// Rations and cans are summed, so the total counts food in either form as the worker turns
        /// one into the other.
        /// </summary>
        private static float Food(ResourcesContainer stock) =>
            stock.GetResourceQuantity(ResourceID.res_food_rations) + stock.GetResourceQuantity(ResourceID.res_cans);

        private static string Shown(ResourceID resource)
        {
            // Passing true includes inactive objects, so the row is found even while its UI is
            // hidden; First throws if no row shows that resource.
            ResourceUi row = Object.FindObjectsOfType<ResourceUi>(true).First(ui => ui.ResourceType == resource);
            return ((TextMeshProUGUI)Play.Get(row, "amountText")).text;
        }
    }
}
