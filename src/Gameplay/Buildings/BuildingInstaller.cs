/*
 * Zenject installer that turns a raw map building into a game Building. SetRawBuilding must run
 * before InstallBindings. InstallBindings adds the Building, DynamicTriggerInvoker and
 * BuildingDestruction components to the raw building's GameObject, binds them with the raw
 * building in a fresh subcontainer, and injects that GameObject from it. GetBuilding returns the
 * added component, or null before InstallBindings has run.
 */
using JetBrains.Annotations;
using MapOperator.Runtime.MapObjects;
using UnityEngine;
using Utilities.Physic;
using Zenject;
using MapEssentials.Temp;

namespace Gameplay.Buildings
{
    public class BuildingInstaller : MonoInstaller
    {
        private MapOperator.Runtime.MapObjects.Building _rawBuilding;
        private Building _building;

        public void SetRawBuilding(MapOperator.Runtime.MapObjects.Building rawBuilding)
        {
            _rawBuilding = rawBuilding;
        }

        public override void InstallBindings()
        {
            // A subcontainer for each building keeps these single-instance bindings from clashing
            // with other buildings' bindings.
            var subcontainer = Container.CreateSubContainer();
            _building = _rawBuilding.GameObject.AddComponent<Building>();
            _rawBuilding.GameObject.AddComponent<DynamicTriggerInvoker>();
            subcontainer.Bind<Building>()
                .FromInstance(_building)
                .AsSingle()
                .NonLazy();
            
            
            subcontainer.BindInterfacesAndSelfTo<BuildingDestruction>().FromNewComponentOn(_rawBuilding.GameObject)
                .AsSingle()
                .NonLazy();

            subcontainer.Bind<MapOperator.Runtime.MapObjects.Building>()
                .FromInstance(_rawBuilding)
                .AsSingle()
                .NonLazy();

            // Injection runs after all binds so the GameObject's components can resolve Building,
            // BuildingDestruction and the raw building.
            subcontainer.InjectGameObject(_rawBuilding.GameObject);
        }

        public Building GetBuilding()
        {
            return _building;
        }
    }
}
