/*
 * Walks every road from RoadsDataGenerator and finds the first vehicle set that lists the road's
 * type. Along the road's polyline it places vehicles at jittered intervals derived from
 * VehiclesPer100Meters, offset toward the right-hand edge and facing along the segment. Each
 * vehicle is chosen by weight using the road's own random sequence, instantiated under the
 * holder's Vehicles parent, and recorded both in Vehicles and in the MapObjectsHolder. It runs on
 * the main thread because it creates game objects.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Drafts.Vehicles;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;
using MapOperator.Runtime.Generators.Navigation;
using MapOperator.Runtime.Geography.PositionMappers;
using MapOperator.Runtime.Utils.Attributes;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Vehicles
{
    /// <summary>
    /// Parks vehicles along the roads whose type a vehicle set lists, VehiclesPer100Meters per 100
    /// meters of road on its right side, each drawn by weight from the set with the road's own
    /// random sequence. The vehicles are added to the map objects.
    /// </summary>
    public class VehiclesGenerator : Generator
    {
        [GeneratorInject(false)] private MapObjectsHolder _holder;
        [GeneratorInject] private RoadsDataGenerator _roadsDataGenerator;
        [GeneratorInject(false)] private IPositionMapper _positionMapper;
        [GeneratorInject(false)] private VehiclesGeneratorConfig _config;

        private readonly List<Vehicle> _vehicles = new List<Vehicle>();

        public IReadOnlyList<Vehicle> Vehicles => _vehicles;

        protected override bool RunOnMainThread => true;

        protected override Task GenerateAsync(CancellationToken token)
        {
            // With no config, or a density of zero or below, nothing is placed; this also avoids a
            // division by zero below.
            if (_config == null || _config.VehiclesPer100Meters <= 0f)
            {
                return Task.CompletedTask;
            }

            // Example: 4 vehicles per 100 meters gives 25 meters between vehicles, converted to
            // world units.
            float spacing = _positionMapper.MetricUnits.MeterToWorldUnits(100f / _config.VehiclesPer100Meters);
            var parent = _holder.GetParent("Vehicles");
            var roads = _roadsDataGenerator.GetResult();
            for (int r = 0; r < roads.Count; r++)
            {
                token.ThrowIfCancellationRequested();
                var road = roads[r];
                // Only the first set whose road types include this road's type is used. Roads
                // matching no set, or matching a set with no vehicles, get nothing.
                var set = _config.VehicleSets.Find(s => s.RoadTypes.Contains(road.Type));
                if (set == null || set.VehicleConfigs.Count == 0)
                {
                    continue;
                }

                var random = road.GetRandom();
                // Each gap, including the one before the first vehicle, is the spacing times a
                // random factor from 0.5 to 1.5, so the layout repeats for the same road sequence.
                float next = spacing * random.NextFloat(0.5f, 1.5f);
                // walked is the distance along the polyline to the start of the current segment,
                // and next is the distance at which the next vehicle goes.
                float walked = 0f;
                for (int i = 0; i + 1 < road.Positions.Count; i++)
                {
                    var a = road.Positions[i];
                    var b = road.Positions[i + 1];
                    float length = Vector3.Distance(a, b);
                    // A zero-length segment gets a fallback direction. After the last placement
                    // next exceeds walked, so no vehicle is placed on such a segment.
                    var direction = length > 0f ? (b - a) / length : Vector3.forward;
                    // This is the horizontal perpendicular to the right of travel. Example:
                    // direction (0,0,1) gives (1,0,0). It is scaled to half the road thickness
                    // minus 1; for thickness 8 the offset is 3, and a thickness under 2 flips the
                    // offset to the left side.
                    var right = new Vector3(direction.z, 0f, -direction.x) * (road.GetRoadThickness() * 0.5f - 1f);
                    // Several vehicles can fall on one long segment, and next carries over across
                    // segments. Example: with next at 7 and segments of length 5 and 10, the first
                    // segment gets none and the second gets one 2 units past its start.
                    while (next <= walked + length)
                    {
                        var position = a + direction * (next - walked) + right;
                        Place(Pick(set, ref random), position, Quaternion.LookRotation(direction), parent);
                        next += spacing * random.NextFloat(0.5f, 1.5f);
                    }

                    walked += length;
                }

                Progress = (float)r / roads.Count;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// A null draft places nothing and uses no id.
        /// </summary>
        private void Place(VehicleDraft draft, Vector3 position, Quaternion rotation, Transform parent)
        {
            if (draft == null)
            {
                return;
            }

            // Instantiate already applies the parent and pose; the two calls after it matter only
            // for the empty GameObject created when the draft has no prefab.
            var gameObject = draft.Prefab != null ? Object.Instantiate(draft.Prefab, position, rotation, parent) : new GameObject(draft.name);
            gameObject.transform.SetParent(parent, true);
            gameObject.transform.SetPositionAndRotation(position, rotation);
            // Ids count down from -1 in placement order, so the first vehicle is -1 and the second
            // -2.
            var vehicle = new Vehicle(-(_vehicles.Count + 1), position) { GameObject = gameObject };
            _vehicles.Add(vehicle);
            _holder.Add(vehicle);
        }

        /// <summary>
        /// random is passed by ref because Unity.Mathematics.Random is a struct; a copy would
        /// repeat the same draws for the caller. Negative weights count as zero. Example: weights 1
        /// and 3 give a total of 4, and a draw of 2.5 becomes 1.5 after the first and -1.5 after
        /// the second, so the second is chosen.
        /// </summary>
        private static VehicleDraft Pick(VehicleSet set, ref Unity.Mathematics.Random random)
        {
            float total = 0f;
            foreach (var vehicle in set.VehicleConfigs)
            {
                total += Mathf.Max(0f, vehicle.Weight);
            }

            float draw = random.NextFloat(0f, total);
            foreach (var vehicle in set.VehicleConfigs)
            {
                draw -= Mathf.Max(0f, vehicle.Weight);
                if (draw <= 0f)
                {
                    return vehicle.VehicleDraft;
                }
            }

            // This is reached only if the subtraction never reaches zero. When the total is 0 the
            // draw is 0, so the first config is returned before this line.
            return set.VehicleConfigs[set.VehicleConfigs.Count - 1].VehicleDraft;
        }
    }
}
