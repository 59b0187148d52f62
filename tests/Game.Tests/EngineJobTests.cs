using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Controllers.Time;
using Data.Building;
using Gameplay.Buildings;
using Gameplay.Units;
using Gameplay.Units.Characters;
using Gameplay.Units.Orders;
using Gameplay.Units.Player.Workers;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class EngineJobTests
    {
        [Fact]
        public void WorkersSentToAnAdaptedBuildingAllLeaveTheHq() => Play.Run(WorkersLeaveTheHq, frames: 3000);

        private static IEnumerable<Func<bool>> WorkersLeaveTheHq()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Building hq = BuildingsController.MainHeadquarter;
            Building building = Object.FindObjectsOfType<Building>().Where(b => b.CanAdapt)
                .OrderBy(b => (b.transform.position - hq.transform.position).magnitude).First();
            container.Resolve<AdaptController>().StartFullAdapt(building, BuildingsDatas.Instance.GetPlaceableObjectDraftById(BuildingsDatas.HeadquarterID));
            IReadOnlyList<Character> workers = container.Resolve<WorkersController>().Workers;
            List<Character> sent = null;
            yield return () => (sent = workers.Where(w => w.Movement.EnterableTarget == (object)building).ToList()).Count > 1;
            yield return () => sent.All(w => !w.IsInsideEnterable());
            // They walk to the building, and the construction's progress rises.
            yield return () => building.BuildStructureWork.Progress > 0f;
        }

        [Fact]
        public void SquadSentToADistantBuildingArrivesThere() => Play.Run(SquadArrives, frames: 3000);

        private static IEnumerable<Func<bool>> SquadArrives()
        {
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            Group squad = container.Resolve<SquadsController>().Squads[0];
            Building building = Object.FindObjectsOfType<Building>().First(b => !b.IsHq);
            container.Resolve<TimeChangerController>().SetSpeedMultiplier(TimeSpeedType.Fast);
            squad.OrdersHandlers.GiveOrder(new MoveToBuildingOrder(building));
            yield return () => squad.GetOccupiedBuilding() == building;
        }
    }
}
