/*
 * Instantiates wall prefabs through the DI container so their dependencies are injected. Each wall
 * is parented under one shared Walls object, created along with the factory. OnWallCreated is
 * raised for every new wall before it is returned.
 */
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding.Walls
{
    [UsedImplicitly]
    public class WallFactory : IFactory<GameObject, Vector3, Quaternion, Wall>
    {
        public event System.Action<Wall> OnWallCreated;
        
        private readonly DiContainer _container;
        private readonly Transform _parent;
        
        public WallFactory(DiContainer container)
        {
            _container = container;
            _parent = new GameObject("Walls").transform;
        }

        public Wall Create(GameObject prefab, Vector3 position, Quaternion rotation)
        {
            var wall = _container.InstantiatePrefabForComponent<Wall>(prefab, position, rotation, _parent);

            OnWallCreated?.Invoke(wall);
            
            return wall;
        }
    }
}
