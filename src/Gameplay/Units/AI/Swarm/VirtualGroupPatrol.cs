/*
 * Behavior Designer action that walks a virtual group to a neighbouring expedition tile, then
 * waits until a later day past noon. OnStart picks or resumes the destination, OnUpdate drives
 * movement and the wait, and FindTarget chooses the tile.
 */
using BehaviorDesigner.Runtime.Tasks;
using Controllers.Time;
using Expedition;
using Expedition.Pathfinding;
using Gameplay.Units.AI.Tasks;
using Gameplay.Units.Virtual;
using JetBrains.Annotations;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Zenject;
using Random = UnityEngine.Random;

namespace Gameplay.Units.AI.Swarm
{
    [UsedImplicitly]
    [TaskCategory("Selrozo/VirtualGroup")]
    public class VirtualGroupPatrol : BehaviourAction<VirtualGroup>
    {
        [Inject]
        private  ExpeditionGridController _expeditionGridController;

        public int MinDistance = 5;
        Vector3 _target;
        int _lastDay;
        
        public override void OnStart()
        {
            base.OnStart();
            

            // A target within 10 units of the world origin, which includes the unset zero vector,
            // or a group within 10 units of its target triggers a new pick; otherwise the old
            // target is resumed.
            if (_target.sqrMagnitude < 100f || (Behaviour.transform.position - _target).sqrMagnitude < 100f)
            {
                _lastDay = TimeController.Day;
                _target = FindTarget();
            }

            Behaviour.MoveTo(_target);
        }

        public override TaskStatus OnUpdate()
        {
            if (Behaviour.Movement.TargetReached)
            {
                // Success needs a later day than the one recorded at the pick and an hour above
                // 12; until then the group stays put.
                if (TimeController.Day > _lastDay && TimeController.HourInt > 12)
                    return TaskStatus.Success;
            }
            else
            {
                Behaviour.Movement.Move();
            }

            return TaskStatus.Running;
        }


        Vector3 FindTarget()
        {
            GoogleGeoTileCoordinate centerTileCoordinate =  ExpeditionGrid.WorldPosToTileCoordinate(Behaviour.Position);

            int iterations = 0;
            int tx = 0;
            int ty = 0;
            ExpeditionTilerTile tile = null;
            // Loops while no neighbour tile was found or the offset is zero; after 10 tries it
            // falls back to a random available tile.
            while (tile == null || (tx == 0 && ty == 0))
            {
                if (iterations >= 10)
                {
                    return
                        _expeditionGridController.AvailableExpeditionTiles[Random.Range(0,
                                (_expeditionGridController.AvailableExpeditionTiles).Count)]
                            .Pivot;
                }

                // Integer Random.Range excludes the upper bound, so each offset is -1, 0 or 1; tx
                // 1 and ty -1 picks the tile one step over in x and one back in y.
                tx = Random.Range(-1, 2);
                ty = Random.Range(-1, 2);

                GoogleGeoTileCoordinate currentTileCoordinate = new GoogleGeoTileCoordinate(centerTileCoordinate.Tx + tx, centerTileCoordinate.Ty+ty);

                if (_expeditionGridController.AllExpeditionTiles.ContainsKey(currentTileCoordinate))
                {
                    tile = _expeditionGridController.AllExpeditionTiles[currentTileCoordinate];
                }
                iterations++;
                
            }
            
            return tile.Pivot;
        }
  
        bool ValidNode(ExpeditionTilePathNode node)
        {
            return node.IsWalkable;
        }
    }
}
