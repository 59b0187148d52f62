/*
 * One treatment bed slot that shows whether the bed lacks a worker, is free, or holds a patient
 * with a health bar. Callers drive it through AddStaff, RemoveStaff, AddPatient, RemovePatient and
 * ResetPanel, and Zenject's Pool reuses instances. Hovering fetches the shared SquadMemberTooltip
 * and keeps it in _soldiersTooltip until the pointer leaves, so AddPatient and RefreshHealth can
 * update it while it is open. A static time-of-day event hides the occupied icon at night.
 */
using Controllers.Time;
using Gameplay;
using Gameplay.Units.Characters;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace UI.InfoPanels
{
    public class TreatmentBedPanel : MonoBehaviour
    {
        [SerializeField] private Image _patientFace;
        [SerializeField] private Image _patientFaceDirt;
        [SerializeField] private Image _patientHP;
        [SerializeField] private Image _availabeBed;
        [SerializeField] private Image _missingWorker;
        [SerializeField] private Image _occupiedBedIcon;
        [SerializeField] private UITools.EventTriggerComponent _soldierTrigger;
        private Character _patient;

        /// <summary>
        /// Set by AddStaff and cleared by RemoveStaff; IsAvailable needs it to be true and no
        /// patient to be present.
        /// </summary>
        private bool _isStaffed;

        public bool IsAvailable => _isStaffed && _patient == null;

        /// <summary>
        /// Non-null only between pointer enter and pointer exit.
        /// </summary>
        private SquadMemberTooltip _soldiersTooltip;
        
        [Inject] private Game.GameConfig _gameConfig;

        private const string bedAvailableTranslationKey = "Code.infoPanels.label.treatmentBedAvailable";
        private const string bedUnavailableTranslationKey = "Code.infoPanels.label.treatmentBedUnavailable";

        private string _bedAvailableText;
        private string _bedUnavailableText;
        private Game.FoodConsumingConfig _foodConsumingConfig;

        [Inject]
        private void Construct(Game.FoodConsumingConfig foodConsumingConfig)
        {
            _foodConsumingConfig = foodConsumingConfig;
        }
        
        [JetBrains.Annotations.UsedImplicitly]
        public class Pool : MonoMemoryPool<TreatmentBedPanel>
        {
        }

        private void Awake()
        {
            _bedAvailableText = Language.LEManager.Get(bedAvailableTranslationKey);
            _bedUnavailableText = Language.LEManager.Get(bedUnavailableTranslationKey);

            _soldierTrigger.OnPointerEnterAction += ShowTooltip;
            _soldierTrigger.OnPointerExitAction += HideTooltip;
            // Static event subscription that lasts as long as the object; OnDestroy removes it.
            TimeController.OnTimeOfDayChanged += ReactOnTimeOfDayChange;
        }

        private void OnDestroy()
        {
            TimeController.OnTimeOfDayChanged -= ReactOnTimeOfDayChange;
            _soldierTrigger.OnPointerEnterAction -= ShowTooltip;
            _soldierTrigger.OnPointerExitAction -= HideTooltip;
        }

        public void SetBuildingSprite(Sprite building)
        {
            // The free and occupied icons share the same bed sprite.
            _availabeBed.sprite = building;
            _occupiedBedIcon.sprite = building;
        }

        public void AddPatient(Character patient)
        {
            // Subscribes RefreshHealth to the patient's health, and RemovePatient unsubscribes it.
            // If the tooltip is open, it is hidden and shown again with the new patient.
            _patient = patient;
            _patientFaceDirt.gameObject.SetActive(true);
            _patientFace.gameObject.SetActive(true);
            _patientHP.gameObject.SetActive(true);
            _availabeBed.gameObject.SetActive(false);
            _missingWorker.gameObject.SetActive(false);
            _occupiedBedIcon.gameObject.SetActive(true);
            _patient.Health.OnHealthUpdated += RefreshHealth;

            if (_soldiersTooltip != null)
            {
                _soldiersTooltip.Hide(true);
                _soldiersTooltip.Show(_patient, _gameConfig, _foodConsumingConfig);
            }
            
            // Draws health and face immediately instead of waiting for a health event.
            RefreshHealth();
        }

        public void RemovePatient()
        {
            _patientFaceDirt.gameObject.SetActive(false);
            _patientFace.gameObject.SetActive(false);
            _patientHP.gameObject.SetActive(false);
            _occupiedBedIcon.gameObject.SetActive(false);
            // With no patient, only the images are hidden.
            if (_patient != null)
            {
                _patient.Health.OnHealthUpdated -= RefreshHealth;
                _patient = null;
            }
        }

        public void AddStaff()
        {
            _availabeBed.gameObject.SetActive(true);
            _missingWorker.gameObject.SetActive(false);
            _isStaffed = true;
        }

        /// <summary>
        /// Hides patient images but keeps _patient and its health subscription; ResetPanel calls
        /// RemovePatient first to drop those.
        /// </summary>
        public void RemoveStaff()
        {
            _patientFaceDirt.gameObject.SetActive(false);
            _patientFace.gameObject.SetActive(false);
            _patientHP.gameObject.SetActive(false);
            _availabeBed.gameObject.SetActive(false);
            _missingWorker.gameObject.SetActive(true);
            _isStaffed = false;
        }

        private void RefreshHealth()
        {
            if (_patient == null)
            {
                return;
            }

            // The fill shows missing health: at 0.25 health the bar is filled to 0.75.
            _patientHP.fillAmount = 1 - _patient.Health.GetHealthAmount01();
            _patientFace.sprite = _patient.FaceData.Face;
            
            if (_soldiersTooltip != null)
            {
                _soldiersTooltip.UpdateDescription();
            }
        }

        public void ResetPanel()
        {
            // Leaves the slot with no patient, unstaffed, and with the missing-worker icon shown.
            RemovePatient();
            RemoveStaff();
        }

        private void ReactOnTimeOfDayChange(TimesOfDayContainer.TimeOfDay newTimeOfDay)
        {
            // Empty beds ignore time changes; until the next change, AddPatient shows the occupied
            // icon regardless of the time.
            if (_patient == null)
            {
                return;
            }
            
            // For an occupied bed, the occupied icon is visible only in the day and hidden at
            // night.
            if (newTimeOfDay.TimeOfDayType == TimeOfDayType.Day)
            {
                _occupiedBedIcon.gameObject.SetActive(true);
            }
            else
            {
                _occupiedBedIcon.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// The tooltip shows one of three things: a free staffed bed, an unstaffed bed, or the
        /// patient's details.
        /// </summary>
        private void ShowTooltip(PointerEventData eventData)
        {
            _soldiersTooltip = TooltipManager.Instance.GetTooltipByType<SquadMemberTooltip>();

            if (_patient == null)
            {
                if (_isStaffed)
                {
                    _soldiersTooltip.Show(_bedAvailableText);
                }
                else
                {
                    _soldiersTooltip.Show(_bedUnavailableText);
                }
                return;
            }

            _soldiersTooltip.Show(_patient, _gameConfig, _foodConsumingConfig);
        }

        private void HideTooltip(PointerEventData eventData)
        {
            // Hides and releases the tooltip, so later patient and health updates no longer touch
            // it.
            _soldiersTooltip.Hide(true);
            _soldiersTooltip = null;
        }
    }
}
