/*
 * Human pointer variant for vehicles. It keeps a Vehicle reference, maps vehicle states to status
 * sprites, and colours the progress bar by whether the group is indoors.
 */
namespace Gameplay.Units.Icons
{
    using Vehicles;
    using UnityEngine;
    using Utilities;

    public class VehiclePointer : HumanPointer
    {
        [SerializeField]
        private Sprite brokenDownIconSprite;
        [SerializeField]
        private Sprite recoverableIconSprite;
        [SerializeField]
        private Sprite inRepairIconSprite;
        [SerializeField]
        private Color scavengeProgressBarColor;
        [SerializeField]
        private Color fuelProgressBarColor;

        public Vehicle Vehicle { get; private set; }

        public void SetVehicle(Vehicle vehicle)
        {
            Vehicle = vehicle;
        }

        public override void SetVehicleStatus(Vehicle.VehicleStates vehicleState)
        {
            // Recovered hides the status icon, while Recoverable, BrokenDown and InRepair each
            // show their own sprite. Any other state leaves the icon as it was.
            switch (vehicleState)
            {
                case Vehicle.VehicleStates.Recovered:
                    status.gameObject.SetActive(false);
                    break;
                case Vehicle.VehicleStates.Recoverable:
                    status.sprite = recoverableIconSprite;
                    status.gameObject.SetActive(true);
                    break;
                case Vehicle.VehicleStates.BrokenDown:
                    status.sprite = brokenDownIconSprite;
                    status.gameObject.SetActive(true);
                    break;
                case Vehicle.VehicleStates.InRepair:
                    status.sprite = inRepairIconSprite;
                    status.gameObject.SetActive(true);
                    break;
            }
        }

        public override void SetIndoorsState(bool isIndoors)
        {
            base.SetIndoorsState(isIndoors);

            // Indoors the bar takes the scavenge colour and outdoors the fuel colour. This runs
            // whenever Pointer.UpdateStateForGroup sets the indoor state.
            progressBar.Renderer.color = isIndoors ? scavengeProgressBarColor : fuelProgressBarColor;
        }
    }
}
