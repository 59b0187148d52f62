/*
 * Zenject factory for towers. It instantiates the prefab through the container so its dependencies
 * are injected, and parents it under one empty GameObject created when the factory is built. It
 * sets up enter and exit handling before returning the tower.
 */
using Core;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Towers
{
    public class TowerFactory : IFactory<GameObject, Tower>
    {
        private readonly DiContainer _container;
        private readonly SignalBus _signalBus;
        private readonly CoroutineRunner _coroutineRunner;
        private readonly Transform _parent;

        public TowerFactory(DiContainer container, SignalBus signalBus, CoroutineRunner coroutineRunner)
        {
            _container = container;
            _signalBus = signalBus;
            _coroutineRunner = coroutineRunner;
            _parent = _container.CreateEmptyGameObject("Gates").transform;
        }

        public Tower Create(GameObject prefab)
        {
            var tower = _container.InstantiatePrefabForComponent<Tower>(prefab, _parent);
            // Done here so that Enter and Exit work on every tower this factory creates.
            tower.InitializeEnterExitStrategy(_signalBus, _coroutineRunner);
            return tower;
        }
    }
}
