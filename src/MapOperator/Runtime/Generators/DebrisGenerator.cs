/*
 * Spawns debris on the main thread in two stages. First, every map point tagged "debris" is
 * created through the OSM factory. Then, only when the map config is in generation mode, one
 * debris object is created for each position queued in DebrisGeneratorData. Positions are queued
 * through DebrisGeneratorData.Add and dequeued here, so the queue is empty once the second stage
 * finishes.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Data;
using MapOperator.Runtime.Generators.Buildings;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;
using Zenject;
using static UnityEngine.Mathf;

namespace MapOperator.Runtime.Generators
{
    [UsedImplicitly]
    public class DebrisGeneratorData
    {
        /// <summary>
        /// The queue is drained in first-in, first-out order, so debris is created in the order the
        /// positions were added.
        /// </summary>
        public readonly Queue<Vector3> Positions = new Queue<Vector3>();

        [Inject] public Debris.Factory DebrisFactory;

        [Inject] public Debris.OsmFactory OsmDebrisFactory;

        public void Add(Vector3 position) => Positions.Enqueue(position);
    }

    public class DebrisGenerator : LateGenerator
    {
        [GeneratorInject] private BuildingsGenerator _buildingsGenerator;

        [GeneratorInject] private DebrisGeneratorData _debrisGeneratorData;

        [GeneratorInject] private MapConfig _mapConfig;

        [GeneratorInject] private MapData _mapData;

        [GeneratorInject] private IPositionMapper _positionMapper;

        protected override bool RunOnMainThread => true;
        public override bool BeforeNavigation => true;

        protected override async Task GenerateAsync(CancellationToken token)
        {
            int total = _mapData.Points.Count;

            // Keeping the counter as a float makes i / total a fractional division.
            float i = 0;
            foreach (var point in _mapData.Points)
            {
                i++;
                if (point.Tags.ContainsKey("debris"))
                {
                    _debrisGeneratorData.OsmDebrisFactory.Create(point);
                    // The first stage fills Progress from 0 to 0.5, updating only when a tagged
                    // point is found. For example, the 50th of 200 points gives 0.125.
                    Progress = (i / total) * 0.5f;
                }
            }

            if (_mapConfig.GenerationMode)
            {
                int operationCount = 0;
                
                while (_debrisGeneratorData.Positions.Count > 0)
                {
                    _debrisGeneratorData.DebrisFactory.Create(_debrisGeneratorData.Positions.Dequeue(), false);

                    operationCount++;

                    // Control is handed back after every 100 creations, so draining a long queue
                    // does not hold the main thread in one go.
                    if (operationCount % 100 == 0)
                    {
                        await Task.Yield();
                    }
                }
            }
        }
    }
}
