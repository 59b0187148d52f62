using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Elevation
{
    /// <summary>
    /// Ground height of the map. Only flat terrain is supported: every point lies at the base
    /// height of the config.
    /// </summary>
    public class MergedElevationGenerator : Generator
    {
        [GeneratorInject(false)] private ElevationConfig _config;

        public bool IsFlat => true;

        protected override Task GenerateAsync(CancellationToken token) => Task.CompletedTask;

        public float GetHeight(Vector2 position) => _config != null ? _config.BaseHeight : 0f;

        public float GetHeight(Vector3 position) => GetHeight(new Vector2(position.x, position.z));
    }
}
