/*
 * Moves a virtual group's members out of and into expedition tiles as the group travels. Setting a
 * new movement target makes every member leave its building first. Reaching a target looks up the
 * expedition tile under the group and enters it only when the group stands on that tile's pivot.
 */
using Expedition;
using Gameplay.Core.EnterableSystem;
using MapOperator.Runtime.Geography.Coordinates;
using UnityEngine;
using Utilities.Extensions;
using Gameplay.Units.Movements;
using Zenject;

namespace Gameplay.Units.Virtual
{
    public class VirtualGroupEnterExitTile : MonoBehaviour
    {
        [SerializeField] private ExpeditionMovement expeditionMovement;
        [SerializeField] private VirtualGroup virtualGroup;

        [Inject] private ExpeditionGridController _expeditionGridController;

        private void Awake()
        {
            expeditionMovement.OnSetTarget += OnSetTargetHandler;
            expeditionMovement.OnTargetReached += OnTargetReachedHandler;
        }

        private void OnDestroy()
        {
            expeditionMovement.OnSetTarget -= OnSetTargetHandler;
            expeditionMovement.OnTargetReached -= OnTargetReachedHandler;
        }

        public void OnSetTargetHandler()
        {
            // Runs whenever a target is set, so members leave any building they occupy before the
            // group moves off.
            if (virtualGroup.IsInsideEnterable())
            {
                foreach (ICharacter c in virtualGroup.ICharacters)
                {
                    c.Enterable!.Exit(c);
                }
            }
        }

        private void OnTargetReachedHandler()
        {
            GoogleGeoTileCoordinate tileCoordinate = ExpeditionGrid.WorldPosToTileCoordinate(transform.position);
            // A position that maps to no known expedition tile ends the handler here.
            if (!_expeditionGridController.AllExpeditionTiles.ContainsKey(tileCoordinate)) return;

            ExpeditionTilerTile currentTile = _expeditionGridController.AllExpeditionTiles[tileCoordinate];

            // Entry needs the group within 1 unit of the pivot: at 0.5 away all members enter, at
            // 1.2 away none do.
            if (Vector3.Distance(currentTile.Pivot, virtualGroup.Position) < 1)
            {
                foreach (ICharacter c in virtualGroup.ICharacters)
                {
                    currentTile.Enter(c);
                }
            }
        }
    }
}
