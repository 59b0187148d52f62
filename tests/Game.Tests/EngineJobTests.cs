using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Data.Building;
using Gameplay.Buildings;
using Gameplay.Units.Characters;
using Gameplay.Units.Player.Workers;
using UnityEngine;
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
            Building[] buildings = Object.FindObjectsOfType<Building>();
            Building building = buildings.First(b => b.CanAdapt);
            container.Resolve<AdaptController>().StartFullAdapt(building, BuildingsDatas.Instance.GetPlaceableObjectDraftById(BuildingsDatas.HeadquarterID));
            IReadOnlyList<Character> workers = container.Resolve<WorkersController>().Workers;
            List<Character> sent = null;
            yield return () => (sent = workers.Where(w => w.Movement.EnterableTarget == (object)building).ToList()).Count > 1;
            yield return () => sent.All(w => !w.IsInsideEnterable());
        }
    }
}
