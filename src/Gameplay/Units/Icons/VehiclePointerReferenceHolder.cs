/*
 * Exposes a serialized VehiclePointer reference read-only, so other components can reach that
 * pointer through this object.
 */
namespace Gameplay.Units.Icons
{
    using UnityEngine;


    public class VehiclePointerReferenceHolder : MonoBehaviour
    {
        public VehiclePointer VehiclePointer
        {
            get { return vehiclePointer; }
        }

        [SerializeField]
        private VehiclePointer vehiclePointer;
    }
}
