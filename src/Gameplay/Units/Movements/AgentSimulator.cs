/*
 * Keeps a list of Movement agents and drives them each CustomUpdate: every agent refreshes its
 * destination unless it is turning, computes a velocity only while its GameObject is active, and
 * then moves. The static Active field points at the instance whose Awake ran last. The neighbour
 * search copies the positions and radii of agents in the separation list into native arrays and
 * runs a parallel job over them. It then copies each agent's neighbour indices from the job's flat
 * result buffer back into that agent's Neighbours list.
 */
using System.Collections.Generic;
using Controllers;
using Gameplay.Rebuilding.Walls;
using MapOperator.Runtime.Utils.Extensions;
using Pathfinding.Util;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;

namespace Gameplay.Units.Movements
{
    public class AgentSimulator : MonoBehaviour, IUpdatable
    {
        public static AgentSimulator Active;

        private readonly List<Movement> _agents = new List<Movement>();
        private readonly List<Movement> _agentsWithSeparation = new List<Movement>();

        private void Awake()
        {
            Active = this;
        }

        public void CustomUpdate()
        {
            if (_agents.Count <= 0)
                return;

            for (int i = _agents.Count - 1; i >= 0; --i)
            {
                var agent = _agents[i];
                // The destination is refreshed before the velocity is computed, so the velocity
                // follows the newest target in the same update.
                if (!agent.IsTurning)
                    agent.UpdateCurrentDestination();
                if (agent.gameObject.activeSelf)
                    agent.CalculateVelocity();
                // Inactive agents skip the velocity step but are still moved with whatever
                // velocity they already hold.
                agent.Move();
            }
        }

        private void FindNeighbours()
        {
            if (_agentsWithSeparation.Count > 1)
            {
                var positions = new NativeArray<Unity.Mathematics.float3>(
                    _agentsWithSeparation.Count,
                    Allocator.TempJob);

                var radius = new NativeArray<float>(
                    _agentsWithSeparation.Count,
                    Allocator.TempJob);

                for (int i = 0; i < positions.Length; ++i)
                {
                    positions[i] = _agentsWithSeparation[i].Position;
                    radius[i] = _agentsWithSeparation[i].Settings.Radius;
                }

                FindNeighbours(positions, radius);

                positions.Dispose();
                radius.Dispose();
            }

            // The list is emptied even when the search is skipped, so it has to be filled again
            // before every search.
            _agentsWithSeparation.Clear();
        }

        private void FindNeighbours(NativeArray<Unity.Mathematics.float3> positions, NativeArray<float> radius)
        {
            // One limit taken from the first agent applies to all agents, and Max keeps at least
            // one slot; a MaxNeighbours of 0 becomes 1.
            int neighbourLimit = Mathf.Max(1, _agentsWithSeparation[0].Settings.MaxNeighbours);
            var job = new Jobs.FindNeighboursJob(positions, radius, neighbourLimit);
            var jobHandle = job.Schedule(_agentsWithSeparation.Count, 1);

            // Completing the job here blocks until all results exist, which must happen before
            // they are read and before the arrays are disposed.
            jobHandle.Complete();

            for (int i = 0; i < _agentsWithSeparation.Count; ++i)
            {
                _agentsWithSeparation[i].Neighbours.ClearFast();

                // Results are flat, with neighbourLimit slots per agent; with a limit of 4, agent
                // 2 reads slots 8 to 11, and a -1 ends its list early.
                int start = i * neighbourLimit;
                for (int j = start; j < start + neighbourLimit; ++j)
                {
                    int index = job.Neighbours[j];
                    if (index == -1)
                        break;

                    _agentsWithSeparation[i].Neighbours.Add(_agentsWithSeparation[index]);
                }
            }

            job.Dispose();
        }

        private void FindWalls(Movement agent)
        {
            agent.NeighboursWalls.ClearFast();
            // Walls are searched within a fixed 10-unit radius on the "Wall" layer, and each hit
            // collider is expected to carry a Wall component.
            var colliders = Physics.OverlapSphere(agent.Position, 10, LayerMask.GetMask("Wall"));
            foreach (var collider in colliders)
                agent.NeighboursWalls.Add(collider.GetComponent<Wall>().Segment.ToSegment2XZ());
        }

        public void AddAgent(Movement agent)
        {
            // Adding the same agent twice is ignored, so each agent is updated at most once per
            // CustomUpdate.
            if (_agents.Contains(agent))
                return;

            _agents.Add(agent);
        }

        public void RemoveAgent(Movement agent)
        {
            _agents.Remove(agent);
        }
    }
}
