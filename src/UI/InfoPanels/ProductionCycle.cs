/*
 * Shows one resource slot in production UI: the resource icon, a progress fill, an amount label, a
 * waiting marker and a hover tooltip with the resource's name. The general Init sets up an input
 * or output resource, while the production-id overload builds on it and also checks unlock state
 * from save data. A locked slot keeps its locked colour through highlight changes until Unlock.
 * Awake subscribes the pointer events that show and hide the tooltip.
 */
using Data.Resorces;
using Gameplay.GameResources;
using Gameplay.Mood;
using Language;
using UI.Tooltips;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;
using Zenject;

namespace UI.InfoPanels
{
    public class ProductionCycle : MonoBehaviour
    {
        const string hireWorkersTranslationKey = "Code.production.hireWorkers";

        [SerializeField] private Image resourceImage;
        [SerializeField] private Image progressImage;
        [SerializeField] private Image backgroundImage;
        [SerializeField] private TextMeshProUGUI resourceLabel;
        [SerializeField] private GameObject waitObject;
        [SerializeField] private Color inactiveIconColor;
        [SerializeField] private Color activeIconColor;
        [SerializeField] private Color lockedIconColor;
        
        [SerializeField] private EventTriggerComponent eventTriggerComponent;
        private ResourceID _resourceID;

        private SimpleDescTooltipWithIdAsText _resourceTooltip;
        
        /// <summary>
        /// While true, SetHighlight leaves the icon in lockedIconColor; only Unlock clears this
        /// flag.
        /// </summary>
        private bool _isLocked;

        private string _productionId;

        private MoodController _moodController;

        [Inject]
        private void Construct(MoodController moodController)
        {
            _moodController = moodController;
        }

        public ResourceID GetResourceType()
        {
            return _resourceID;
        }

        /// <summary>
        /// Runs the general Init as a non-input first, then turns off background raycasts, which
        /// that Init had turned on, and overwrites the label with the plain amount. The locked
        /// colour is applied last, so it overrides the inactive colour just set.
        /// </summary>
        public void Init(string productionId, ResourceID resource, float amount)
        {
            Init(false, resource);
            backgroundImage.raycastTarget = false;
            _productionId = productionId;

            resourceLabel.text = NumbersContainer.GetFloatAsString(amount);

            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionId))
            {
                resourceImage.color = lockedIconColor;
                _isLocked = true;
            }
        }

        /// <summary>
        /// An input starts at 0 of maxQuantity with its icon highlighted; an output is dimmed and
        /// its label is left as it was. Either way, the icon sprite comes from the resource's data
        /// entry.
        /// </summary>
        public void Init(bool isInputResource, ResourceID resourceID, float maxQuantity = 0)
        {
            _resourceID = resourceID;
            backgroundImage.raycastTarget = true;
            
            if (isInputResource)
            {
                ChangeResourcesProgress(0, maxQuantity);
                SetHighlight(true);
            }
            else
            {
                SetHighlight(false);
            }
            var resourceData = ResourcesDataContainer.Instance.GetResourceDataByType(GetResourceType());
            resourceImage.sprite = resourceData.SpriteUI;
        }

        public void ChangeProgress(float currentProgress)
        {
            progressImage.fillAmount = currentProgress;
        }
        
        /// <summary>
        /// Only the label is rounded to one decimal. For example, 2.36 of 5 shows 2.4 over 5, while
        /// the fill uses the unrounded ratio 0.472.
        /// </summary>
        public void ChangeResourcesProgress(float currentQuantity, float maxQuantity)
        {
            var currentQuantityString = NumbersContainer.GetFloatAsString(Mathf.Round(currentQuantity * 10) / 10);
            var maxQuantityString = NumbersContainer.GetFloatAsString(Mathf.Round(maxQuantity * 10) / 10);
            resourceLabel.text = currentQuantityString + "/" + maxQuantityString;
            progressImage.fillAmount = currentQuantity / maxQuantity;
        }

        /// <summary>
        /// The marker changes only when the production id is unlocked; for locked content it keeps
        /// its current state.
        /// </summary>
        public void SetWaitingState(bool isWaiting)
        {
            if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionId))
            {
                waitObject.SetActive(isWaiting);
            }
        }

        public void SetHighlight(bool turnOn)
        {
            if (_isLocked)
                return;
            
            if (turnOn)
                resourceImage.color = activeIconColor;
            else
                resourceImage.color = inactiveIconColor;
        }

        public void Unlock()
        {
            resourceImage.color = inactiveIconColor;
            _isLocked = false;
        }

        private void Awake()
        {
            eventTriggerComponent.OnPointerEnterAction += ShowTooltip;
            eventTriggerComponent.OnPointerExitAction += HideTooltip;
        }

        /// <summary>
        /// Resets the slot to dimmed, not waiting and empty progress; a locked slot keeps its
        /// locked colour.
        /// </summary>
        public void Restart()
        {
            SetHighlight(false);
            SetWaitingState(false);
            ChangeProgress(0);
        }

        /// <summary>
        /// Fetches the shared tooltip on each hover and keeps the reference, so a later hide
        /// reaches the same instance.
        /// </summary>
        private void ShowTooltip(PointerEventData eventData)
        {
            _resourceTooltip = TooltipManager.Instance.GetTooltipByType<SimpleDescTooltipWithIdAsText>();
            var resourceName =
                LEManager.Get(ResourcesDataContainer.Instance.GetResourceDataByType(_resourceID)
                    .GetTranslationKey(), true);
            _resourceTooltip.Show(resourceName,EToolTipCursorAnchor.Left_Bottom);
        }
        
        private void HideTooltip(PointerEventData eventData)
        {
            HideTooltip();
        }

        public void HandleCloseOrHidePanel()
        {
            HideTooltip();
        }

        /// <summary>
        /// Does nothing if no tooltip has been shown yet.
        /// </summary>
        private void HideTooltip()
        {
            if (_resourceTooltip != null)
            {
                _resourceTooltip.Hide(true);
            }
        }
    }
}
