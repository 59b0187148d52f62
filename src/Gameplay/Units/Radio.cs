/*
 * Sends squad radio callouts for the group set on this component, using a controller and a message
 * catalog supplied by Zenject. Each Say method builds a message through CreateInfo, which sets the
 * tooltip text and points at the group's position with centering on; some override the position
 * with a swarm, raiders, a horde or another squad. TellOnRadio then drops the message for groups
 * outside the player fraction or once the radio is turned off, and attaches a callback that may
 * show the tooltip on the group's pointer.
 */
using Controllers.Radio;
using Gameplay.Units.Interfaces;
using Gameplay.Units.Swarms;
using Radio;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;

namespace Gameplay.Units
{
    public class Radio : MonoBehaviour
    {
        [SerializeField] private Group group;

        private RadioController _radioController;
        private RadioMessages _radioMessages;
        private bool _isTurnedOff;

        /// <summary>
        /// Must be called by injection before any Say method, since both injected objects are used
        /// when building and sending a message.
        /// </summary>
        [Inject]
        public void Construct(RadioController radioController, RadioMessages radioMessages)
        {
            _radioController = radioController;
            _radioMessages = radioMessages;
        }

        private void TellOnRadio(RadioTellingInfo radioTellingInfo)
        {
            // Non-player groups stay silent, as does any radio after TurnOff.
            if(group.Fraction is not Fraction.Player || _isTurnedOff) return;
            // The tooltip is deferred to this callback, so it appears when the controller runs it,
            // not when the message is queued.
            radioTellingInfo.RadioAction = () =>
            {
                TryShowRadioTooltip(radioTellingInfo.RadioMessage);
            };
            _radioController.TellOnRadio(radioTellingInfo);
        }

        public void SaySwarmSpawned(Swarm swarm)
        {
            var info = CreateInfo(RadioMessagesIdSquads.rvoice_squad_swarm_spotted);
            // A null swarm keeps the group's own position from CreateInfo.
            if (swarm != null)
            {
                info.PositionToShow = swarm.transform.position;
            }
            TellOnRadio(info);
        }

        public void SayRaidersSpotted(IGroup raiders)
        {
            var info = CreateInfo(RadioMessagesIdSquads.rvoice_squad_raiders_spotted);
            info.PositionToShow = raiders.Position;
            info.CenterOnPosition = true;
            TellOnRadio(info);
        }

        public void SayNegative()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_negative));
        }

        public void SayGo()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_go));
        }

        public void SayBuildingCleared()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_building_clear));
        }

        public void SayHordeSpotted(IGroup horde)
        {
            var info = CreateInfo(RadioMessagesIdSquads.rvoice_squad_horde_spotted);
            info.PositionToShow = horde.Position;
            info.CenterOnPosition = true;
            TellOnRadio(info);
        }

        public void SayReadyForExchange(Group squad)
        {
            var info = CreateInfo(RadioMessagesIdSquads.rvoice_exchange_ready);
            info.PositionToShow = squad.Position;
            info.CenterOnPosition = true;
            TellOnRadio(info);
        }

        public void SayTheyAreEverywhere()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_surrounded));
        }

        public void SayNoFood()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_nofood_warning));
        }

        public void SayNoFoodDead()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_nofood_dead));
        }

        public void SayNoAmmo()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_noammo));
        }

        public void SayAttacking()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_attack));
        }

        public void SayHordeKilled()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_horde_killed));
        }

        public void SayManDown()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_mandown));
        }

        public void SaySquadDestroyed()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_lost));
        }

        public void SayUnderAttack()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_underattack));
        }

        public void SayNoFuel()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_vehicle_nofuel));
        }

        public void SayScavengingWasAttack()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_scavenging_infected));
        }

        public void SayChosen()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_choose));
        }

        public void SayVehicleTakenOver()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_vehicle_taken_over));
        }

        public void SayVehicleDestroyed()
        {
            TellOnRadio(CreateInfo(RadioMessagesIdSquads.rvoice_squad_vehicle_destroyed));
        }

        /// <summary>
        /// Tooltips appear only for messages whose useTooltip flag is set.
        /// </summary>
        private void TryShowRadioTooltip(RadioMessage radioMessage)
        {
            if (radioMessage.useTooltip)
            {
                group.Pointer.ShowTooltipPopup(radioMessage);
            }
        }

        /// <summary>
        /// No member of this class clears the flag, so silence lasts for the rest of this
        /// component's life.
        /// </summary>
        public void TurnOff()
        {
            _isTurnedOff = true;
        }

        private RadioTellingInfo CreateInfo(RadioMessagesIdSquads radioMessageIdSquad)
        {
            RadioTellingInfo info = new RadioTellingInfo
            {
                RadioMessage = _radioMessages.GetRadioMessage(radioMessageIdSquad),
            };
            info.ModifiedMessage = info.RadioMessage.GetTooltipText();
            // Default target is the group itself; callers that show another unit overwrite this.
            info.PositionToShow = group.Position;
            info.CenterOnPosition = true;
            return info;
        }
    }
}
