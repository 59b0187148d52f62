/*
 * Switches a group's lights on or off: a flashlight for a group on foot, or its vehicle's lights
 * otherwise. The time controller decides whether lights are needed, which is only at night. The
 * ...WithTimeOfDayCheck methods are the gated entry points, while TurnOn/TurnOffSquadLights act
 * without checking the time. The character given the flashlight is remembered, so turning it off
 * reaches the same character.
 */
using Controllers.Time;
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Units.Characters;
using JetBrains.Annotations;
using ModestTree;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class GroupLightsController : MonoBehaviour
    {
        [Inject] private TimeController _timeController;

        [SerializeField] private Group Group;

        /// <summary>
        /// Set only when a flashlight is turned on and kept afterward, so TurnOffFlashLight
        /// switches off the light that was turned on even if the member order has changed since.
        /// </summary>
        private Character _flashlightCarryingCharacter;

        public bool ShouldLightsBeOn => _timeController.ActiveTimeOfDay.TimeOfDayType == TimeOfDayType.Night;

        public void TurnOnSquadLights()
        {
            if (Group.VehicleHandler.IsWalkingGroup)
            {
                TurnOnFlashLight();
                return;
            }

            TurnOnVehicleLights();
        }

        public void TurnOffSquadLights()
        {
            if (Group.VehicleHandler.IsWalkingGroup)
            {
                TurnOffFlashLight();
                return;
            }

            TurnOffVehicleLights();
        }

        public void TurnOnVehicleLightsWithTimeOfDayCheck()
        {
            if (ShouldLightsBeOn)
            {
                TurnOnVehicleLights();
            }
        }

        private void TurnOnVehicleLights()
        {
            Group.VehicleHandler.Vehicle.TurnOnLights();
        }

        public void TurnOffVehicleLights()
        {
            Group.VehicleHandler.Vehicle.TurnOffLights();
        }

        /// <summary>
        /// The first member in the list carries the flashlight. With an empty group nothing happens
        /// and the stored carrier is left as it was.
        /// </summary>
        private void TurnOnFlashLight()
        {
            if (Group.Characters.Count > 0)
            {
                _flashlightCarryingCharacter = Group.Characters[0];

                if (_flashlightCarryingCharacter != null && _flashlightCarryingCharacter.Flashlight != null)
                {
                    _flashlightCarryingCharacter.Flashlight.TurnOn();
                }
            }
        }

        private void TurnOffFlashLight()
        {
            if (_flashlightCarryingCharacter != null && _flashlightCarryingCharacter.Flashlight != null)
            {
                _flashlightCarryingCharacter.Flashlight.TurnOff();
            }
        }

        public void TurnOnFlashLightWithTimeOfDayCheck()
        {
            if (ShouldLightsBeOn)
            {
                TurnOnFlashLight();
            }
        }

        /// <summary>
        /// Unity runs this in the editor, which flags a prefab or scene object whose Group
        /// reference was left empty.
        /// </summary>
        private void OnValidate()
        {
            Assert.IsNotNull(Group);
        }
    }
}
