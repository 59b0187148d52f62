/*
 * Gives static access to a PathLine pool. The most recently constructed holder becomes the active
 * one, and the static Spawn and Despawn both go through it, logging an error and doing nothing if
 * no holder exists yet. Spawn copies the given points into the line renderer and hides the object
 * when the paths config sets hidePath.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using UnityEngine;
using Zenject;

namespace Navigation.Paths
{
    [UsedImplicitly]
    public class PathLinePoolHolder
    {
        public static readonly PathsConfig PathsConfig = Configs.GetConfig<PathsConfig>();
        
        private readonly PathLine.Pool _pool;
        private static PathLinePoolHolder _active;

        public PathLinePoolHolder(PathLine.Pool pool)
        {
            _active = this;
            _pool = pool;
        }

        public static PathLine Spawn(IReadOnlyList<Vector3> path)
        {
            if (_active == null)
            {
                Debug.LogError("PathLinePool is not initialized");
                return null;
            }

            var result = _active._pool.Spawn();

            // positionCount is set before the loop, so every index the loop writes is in range;
            // the loop runs from the last point down to the first.
            result.lineRender.positionCount = path.Count;
            for (var i = path.Count - 1; i >= 0; i--)
            {
                result.lineRender.SetPosition(i, path[i]);
            }
            if (PathsConfig.hidePath) result.gameObject.SetActive(false);

            return result;
        }
        
        public static void Despawn(PathLine pathLine)
        {
            if (_active == null)
            {
                Debug.LogError("PathLinePool is not initialized");
                return;
            }

            _active._pool.Despawn(pathLine);
        }
    }
}
