/*
 * Gives a squad group a voice on the radio. Each public Say method maps to one message ID, and the
 * shared TellOnRadio overloads look the message up and pass it to the radio controller, placed
 * either at the group's own position or at a given one. Messages are dropped for any group whose
 * Fraction is not 0, and after TurnOff. The controller receives a callback that shows a tooltip
 * popup on the group's pointer if the message asks for one.
 */
using Controllers.Radio;
using Radio;
using ScriptableObjectScripts.Radio;
using UnityEngine;
using Zenject;

namespace Gameplay.Units.Player
{
    public class Radio : MonoBehaviour
    {
        /// <summary>
        /// This group's fraction, position and pointer drive every message.
        /// </summary>
        [SerializeField] private Group group;

        private RadioController _radioController;
        private RadioMessages _radioMessages;
        /// <summary>
        /// Set by TurnOff and never cleared here, so silencing lasts for this component's lifetime.
        /// </summary>
        private bool _isTurnedOff;

        /// <summary>
        /// Zenject method injection supplies the controller and the message table; the Say methods
        /// rely on it having run.
        /// </summary>
        [Inject]
        public void Construct(RadioController radioController, RadioMessages radioMessages)
        {
            _radioController = radioController;
            _radioMessages = radioMessages;
        }

        private void TellOnRadio(RadioMessagesIdSquads radioMassageIdSquads)
        {
            // The guard comes before the lookup, so silenced groups cost no message lookup.
            if (group.Fraction != 0 || _isTurnedOff)
                return;

            var radioMassage = _radioMessages.GetRadioMessage(radioMassageIdSquads);
            // The callback captures this message, so the tooltip shows the same message that was
            // handed to the controller.
            _radioController.TellOnRadio(radioMassage, group.transform.position, () => { TryShowRadioTooltip(radioMassage); });
        }
        
        /// <summary>
        /// Variant for messages placed somewhere else, such as at a spotted horde or at a squad
        /// ready for exchange.
        /// </summary>
        private void TellOnRadio(RadioMessagesIdSquads radioMassageIdSquads, Vector3 position)
        {
            if (group.Fraction != 0 || _isTurnedOff)
                return;

            var radioMassage = _radioMessages.GetRadioMessage(radioMassageIdSquads);
            _radioController.TellOnRadio(radioMassage, position, () => { TryShowRadioTooltip(radioMassage); });
        }

        public void SayNegative()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_negative);
        }

        public void SayGo()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_go);
        }

        public void SayBuildingCleared()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_building_clear);
        }

        /// <summary>
        /// Uses the horde's position instead of this group's, so the message is placed where the
        /// horde is.
        /// </summary>
        public void SayHordeSpotted(Group horde)
        {
            var position = horde.transform.position;
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_horde_spotted, position);
        }

        public void SayReadyForExchange(Group squad)
        {
            var position = squad.transform.position;
            TellOnRadio(RadioMessagesIdSquads.rvoice_exchange_ready, position);
        }

        public void SayTheyAreEverywhere()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_surrounded);
        }

        public void SayNoFood()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_nofood_warning);
        }

        public void SayNoFoodDead()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_nofood_dead);
        }

        public void SayNoAmmo()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_noammo);
        }

        public void SayAttacking()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_attack);
        }

        public void SayHordeKilled()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_horde_killed);
        }

        public void SayManDown()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_mandown);
        }

        public void SaySquadDestroyed()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_lost);
        }

        public void SayUnderAttack()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_underattack);
        }

        public void SayNoFuel()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_vehicle_nofuel);
        }

        public void SayScavengingWasAttack()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_scavenging_infected);
        }

        public void SayChosen()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_choose);
        }

        public void SayVehicleTakenOver()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_vehicle_taken_over);
        }

        public void SayVehicleDestroyed()
        {
            TellOnRadio(RadioMessagesIdSquads.rvoice_squad_vehicle_destroyed);
        }
        
        private void TryShowRadioTooltip(RadioMessage radioMessage)
        {
            // A message without useTooltip gets no popup.
            if (radioMessage.useTooltip)
            {
                group.Pointer.ShowTooltipPopup(radioMessage);
            }
        }

        /// <summary>
        /// Does not recall messages already passed to the controller; it only blocks later ones.
        /// </summary>
        public void TurnOff()
        {
            _isTurnedOff = true;
        }
    }
}
