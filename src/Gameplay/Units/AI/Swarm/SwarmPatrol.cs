/*
 * Patrol action for a swarm. On start it picks a destination, either the centre of the map bound
 * or a random walkable tile at least MinDistance tiles away, and then moves there each tick until
 * the movement reports the target reached. The destination is kept in _target between runs and is
 * only recomputed when it lies near the world origin or within 10 units of the swarm.
 */
using BehaviorDesigner.Runtime.Tasks;
using Expedition;
using Expedition.Pathfinding;
using Gameplay.Units.AI.Tasks;
using JetBrains.Annotations;
using MapEssentials.Extensions;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;
using Utilities.Extensions;
using Zenject;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/Swarm")]
    public class SwarmPatrol : BehaviourAction<Swarms.Swarm>
    {
        [Inject] private ExpeditionGridController _expeditionGridController;
        
        public int MinDistance = 5;
        public bool MoveToZone = true;
        
        private Vector3 _target;
        
        public override void OnStart()
        {
            base.OnStart();
            // sqrMagnitude < 100 means closer than 10 units; an unset _target is Vector3.zero, so
            // the first run always picks a new destination.
            if (_target.sqrMagnitude < 100 || (Behaviour.transform.position - _target).sqrMagnitude < 100)
            {
                _target = FindTarget();
            }
            Behaviour.Movement.SetTarget(_target);
        }

        public override TaskStatus OnUpdate()
        {
            if (Behaviour.Movement.TargetReached)
            {
                return TaskStatus.Success;
            }

            Behaviour.Movement.Move();
            
            return TaskStatus.Running;
        }

        private Vector3 FindTarget()
        {
            if (MoveToZone)
                return MapEssentials.Map.RawBound.center.ToVector3XZ();

            var centerNode = ExpeditionGrid.WorldPosToTileCoordinate(Behaviour.transform.position);

            var nodes = Zenject.ListPool<ExpeditionTilePathNode>.Instance.Spawn();
            // Collects walkable nodes around the swarm's tile with a search limit of MinDistance +
            // 5, which is 10 with the default MinDistance of 5.
            ExpeditionTilePathfinding.Instance.Bfs(centerNode, MinDistance + 5, nodes, ValidNode);
            // After the shuffle, the first node that passes the distance test is a random choice
            // among all far-enough nodes.
            nodes.Shuffle();
            Vector3? found = null;
            foreach (var node in nodes)
            {
                if (centerNode.Distance(node.TileCoords) >= MinDistance)
                {
                    found = ExpeditionGrid.TileCoordToWorldPosition(node.TileCoords);
                    break;
                }
            }
            
            Zenject.ListPool<ExpeditionTilePathNode>.Instance.Despawn(nodes);
            // When no node is far enough, falls back to the world position of the map's own
            // coordinate tile.
            return found ?? ExpeditionGrid.TileCoordToWorldPosition(MapEssentials.Map.Coordinate);
        }

        private bool ValidNode(ExpeditionTilePathNode node)
        {
            return node.IsWalkable;
        }
    }
}
