using System;
using System.Collections.Generic;
using System.Linq;
using Controllers;
using Gameplay.GameResources;
using Gameplay.Units;
using Xunit;
using Zenject;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>
    /// Forms a squad at the main HQ and checks that it takes its pistols from the HQ's stock.
    /// </summary>
    public class SquadArmingTests
    {
        [Fact]
        public void SquadFormedAtTheHqTakesItsPistols() => Play.Run(ArmASquad);

        private static IEnumerable<Func<bool>> ArmASquad()
        {
            // The scene container and main HQ are read only after the game has started.
            yield return Play.Started;
            DiContainer container = Object.FindObjectOfType<SceneContext>().Container;
            ResourcesContainer stockroom = BuildingsController.MainHeadquarter.ResourcesContainer;
            stockroom.AddResource(ResourceID.eq_pistol, 4);
            stockroom.AddResource(ResourceID.res_ammo, 10);
            // What the HQ panel's new-squad button makes.
            Group squad = container.Resolve<SquadsCreator>().TransformCiviliansToSquadAtBuilding(BuildingsController.MainHeadquarter);
            // Every member must carry a pistol and the stock must end empty, so all four pistols
            // stocked above are handed out.
            Assert.All(squad.Characters, c => Assert.Equal(ResourceID.eq_pistol, c.ItemsContainer.WeaponHandler.Weapon.ResourceType));
            Assert.Equal(0, stockroom.GetResourceQuantity(ResourceID.eq_pistol));
        }
    }
}
