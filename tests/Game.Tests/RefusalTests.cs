/*
 * Checks two refusals in a played game. Asking the completed HQ to adapt into a research center
 * keeps its draft and its completed state. Removing 100 wood through a cheat command leaves 40
 * wood in the HQ.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Data.Building;
using Gameplay.Buildings;
using Gameplay.GameResources;
using Gameplay.Rebuilding.StateMachine;
using Opencoding.CommandHandlerSystem;
using Xunit;

namespace Game.Tests
{
    public class RefusalTests
    {
        [Fact]
        public void AdaptingAFinishedBuildingAndTakingMoreThanTheStockroomHoldsAreRefused() => Play.Run(Mistakes);

        private static IEnumerable<Func<bool>> Mistakes()
        {
            yield return Play.Started;
            Building hq = BuildingsController.MainHeadquarter;
            hq.StartAdapt(BuildingsDatas.Instance.GetPlaceableObjectDraftById(BuildingsDatas.ResearchCenter));
            Assert.Equal("bld_hq", hq.Draft.Id);
            Assert.Equal(StructureStateType.Completed, hq.StateMachine.CurrentState.StateType);

            Assert.True(CommandHandlers.ExecuteCommand("EnableCheats"));
            // Three frames pass after cheats are enabled, before the removal command is sent.
            yield return Play.Frames(3);
            Assert.True(CommandHandlers.ExecuteCommand("RemoveResourcesFromHq res_wood 100"));
            Assert.Equal(40f, hq.ResourcesContainer.GetResourceQuantity(ResourceID.res_wood));
        }
    }
}
