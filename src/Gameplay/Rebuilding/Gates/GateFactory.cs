/*
 * Creates Gate instances from a given prefab through the DI container, under one "Gates" parent
 * that is made once in the constructor. Each gate gets its enter/exit strategy set up with the
 * signal bus and coroutine runner before OnCreated fires, so listeners receive a gate that is
 * ready to use.
 */
using System;
using Core;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Gates
{
    public class GateFactory : IFactory<GameObject, Gate>
    {
        private readonly DiContainer _container;

        private readonly Transform _parent;
        private readonly SignalBus _signalBus;
        private readonly CoroutineRunner _coroutineRunner;

        public event Action<Gate> OnCreated;

        public GateFactory(DiContainer container, SignalBus signalBus, CoroutineRunner coroutineRunner)
        {
            _container = container;
            _signalBus = signalBus;
            _coroutineRunner = coroutineRunner;
            _parent = _container.CreateEmptyGameObject("Gates").transform;
        }

        public Gate Create(GameObject prefab)
        {
            // The container instantiates the prefab under the shared parent and injects it.
            var instance = _container.InstantiatePrefabForComponent<Gate>(prefab, _parent);
            instance.InitializeEnterExitStrategy(_signalBus, _coroutineRunner);
            OnCreated?.Invoke(instance);
            return instance;
        }
    }
}
