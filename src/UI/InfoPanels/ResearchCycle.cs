/*
 * Shows one research slot: the icon of the current research, or the scientific-materials icon when
 * there is none, plus a progress fill and a hover tooltip with the name, the description and the
 * remaining time in hours and minutes. The remaining time is the remaining work divided by the
 * mood efficiency modifier and the worker count. When that count is zero, the tooltip shows the
 * hire-workers text instead. Awake loads ResearchConfig, which SetResearch needs for the fallback
 * icon, and subscribes the pointer events.
 */
using Gameplay.Mood;
using Gameplay.Research;
using Gameplay.Units.Workers;
using UI.Tooltips;
using Language;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Controllers.Time;
using JutsuGamesConfig.Runtime;
using Zenject;

namespace UI.InfoPanels
{
    public class ResearchCycle : MonoBehaviour
    {
        [SerializeField] private Image resourceImage;
        [SerializeField] private Image progressImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private EventTriggerComponent eventTriggerComponent;

        private const string sciMaterialsNameTranslationKey = "res_scientificmaterial";
        private const string sciMaterialsDescriptionTranslationKey = "res_scientificmaterial_description";
        const string hireWorkersTranslationKey = "Code.production.hireWorkers";

        private ResearchTooltip _researchTooltip;
        private ResearchData _researchData;
        private ResearchConfig _researchConfig;
        private ResearchController _researchController;
        /// <summary>
        /// Its CurrentResearchData is null while the slot produces scientific materials rather than
        /// a research.
        /// </summary>
        private ResearchWork _researchWork;

        private MoodController _moodController;

        [Inject]
        private void Construct(MoodController moodController,ResearchController researchController)
        {
            _moodController = moodController;
            _researchController = researchController;
        }

        /// <summary>
        /// Must follow Awake, because the fallback icon reads _researchConfig, which Awake loads.
        /// </summary>
        public void SetResearch(ResearchWork researchWork)
        {
            _researchWork = researchWork;
            _researchData = researchWork.CurrentResearchData;
            if (_researchData != null)
            {
                resourceImage.sprite = _researchData.IconSprite;
            }
            else
            {
                resourceImage.sprite = _researchConfig.scientificMaterialsIcon;
            }
        }

        /// <summary>
        /// Refreshes the time on an open tooltip as progress moves. With no workers the refresh is
        /// skipped, so the hire-workers text stays and GetTimeLabel never divides by zero.
        /// </summary>
        public void ChangeProgress(float currentProgress)
        {
            progressImage.fillAmount = currentProgress;
            
            if (_researchTooltip != null && _researchTooltip.gameObject.activeSelf && !HasNoWorkers())
            {
                _researchTooltip.UpdateResearchTime(GetTimeLabel());
            }
        }

        /// <summary>
        /// Dropping the reference also stops ChangeProgress from updating the hidden tooltip.
        /// </summary>
        public void HideTooltip()
        {
            if (_researchTooltip != null)
            {
                _researchTooltip.Hide(true);
                _researchTooltip = null;
            }
        }

        private void Awake()
        {
            eventTriggerComponent.OnPointerEnterAction += ShowTooltip;
            eventTriggerComponent.OnPointerExitAction += HideTooltip;
            
            _researchConfig = Configs.GetConfig<ResearchConfig>();
        }

        /// <summary>
        /// Cancel is hidden and the tooltip's second line is chosen before Show; it is written
        /// afterwards through UpdateResearchTime.
        /// </summary>
        private void ShowTooltip(PointerEventData eventData)
        {
            _researchTooltip = TooltipManager.Instance.GetTooltipByType<ResearchTooltip>();
            _researchTooltip.SetCancelVisibility(false);

            string secondInformation; 
            if(HasNoWorkers())
            {
                secondInformation = LEManager.Get(hireWorkersTranslationKey);
            }
            else
            {
                secondInformation = GetTimeLabel();
            }

            if (_researchData != null)
            {
                _researchTooltip.Show(_researchData.GetName(), _researchData.GetDescription());
            }
            else
            {
                _researchTooltip.Show(LEManager.Get(sciMaterialsNameTranslationKey),LEManager.Get(sciMaterialsDescriptionTranslationKey));
            }
            
            _researchTooltip.UpdateResearchTime(secondInformation);
        }

        /// <summary>
        /// True when GetTimeLabel would divide by zero: no workers for scientific materials, or no
        /// scientists for a research.
        /// </summary>
        private bool HasNoWorkers()
        {
            return (_researchData == null && _researchWork.GetWorkersNumber() == 0) || (_researchData != null && _researchController.ScientistsNumber == 0);
        }

        /// <summary>
        /// The caller must check HasNoWorkers first, because both branches divide by a worker
        /// count. A research uses its total time minus the time already spent and divides by the
        /// scientist count. Scientific materials scale their total time by the remaining fraction
        /// (1 - Progress) and divide by the work's worker count.
        /// </summary>
        private string GetTimeLabel()
        {
            float time;
            string researchTotalTime;
            int minutes;
            if (_researchData != null)
            {
                var research = _researchController.GetResearch(_researchData.Research);
                time = (_researchData.TotalResearchTime - research.CurrentResearchTime) / _moodController.GetCurrentWorkersEfficiencyModifier() / _researchController.ScientistsNumber;
            }
            else
            {
                time = _researchConfig.scientificMaterialsTotalProductionTime * (1 - _researchWork.Progress) / _moodController.GetCurrentWorkersEfficiencyModifier() / _researchWork.GetWorkersNumber();
            }

            // Converts seconds into in-game hours. For example, with a 1440-second day an hour
            // lasts 60 seconds, so 150 seconds gives 2.5 hours and the label reads 2h 30m; exactly
            // 2.0 hours drops the minutes and gives 2h.
            time /= TimeController.DayLengthInSeconds / 24f;
            minutes = Mathf.FloorToInt(60 * (time - Mathf.FloorToInt(time)));
            researchTotalTime = NumbersContainer.GetFloatAsString(Mathf.FloorToInt(time)) + "h";
            if (minutes != 0)
            {
                researchTotalTime += " " + NumbersContainer.GetNumberAsString(minutes) + "m";
            }

            return researchTotalTime;
        }

        private void HideTooltip(PointerEventData eventData)
        {
            HideTooltip();
        }
    }
}
