/*
 * Gatherable wreck that switches the worker's demolishing animation on while gathering and off
 * afterwards, and exposes its data asset.
 */
using Gameplay.ObjectOnMap;
using Gameplay.Units.Characters;
using UnityEngine;

namespace Gameplay.Vehicles
{
    public class WreckedVehicle : GatherableObject
    {
        [SerializeField] private WreckedVehicleData _data;

        public WreckedVehicleData Data => _data;
    
        public override void EnableGatherAnimation(Character worker)
        {
            worker.AnimationController.Demolishing(true);
        }

        public override void DisableGatherAnimation(Character worker)
        {
            worker.AnimationController.Demolishing(false);
        }
    }
}
