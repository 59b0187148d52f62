/*
 * Zenject factory that creates Debris by instantiating a prefab picked at random from the
 * DebrisContainer. The DI container does the instantiation, so the new object receives its
 * injections.
 */
using UnityEngine;
using Zenject;

namespace MapEssentials.Temp
{
    public class DebriFactory : IFactory<Debris>
    {
        private DebrisContainer _debrisContainer;
        private DiContainer _container;

        public DebriFactory(DebrisContainer debrisContainer, DiContainer container)
        {
            _debrisContainer = debrisContainer;
            _container = container;
        }

        public Debris Create()
        {
            return _container.InstantiatePrefabForComponent<Debris>(GetPrefab());
        }

        private Debris GetPrefab()
        {
            // The int overload of Random.Range excludes the upper bound, so any index from 0 to
            // Length-1 can be picked. With an empty array, index 0 is out of range.
            return _debrisContainer.DebriPrefabs[Random.Range(0, _debrisContainer.DebriPrefabs.Length)];
        }
    }
}
