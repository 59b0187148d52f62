/*
 * Draws one production recipe as a row: its cost resources as pooled ResourcePanels joined by plus
 * images, its outputs as ProductionCycle instances, and active, waiting and locked overlays. Init
 * must be called first; it creates the lists, stores the shared controllers, hooks pointer and
 * panel-close events, and builds the row through RefreshBar, which can later rebuild it and
 * reapply the stored active and waiting flags. Hovering fetches the shared ProductionTooltip,
 * which shows either the research that unlocks the recipe or the estimated time left; the bar
 * holds it, together with a mood-change handler, until pointer exit, panel close or hide, disable,
 * or Clear. Clicks are passed to the owner through OnClickAction.
 */
using System;
using System.Collections.Generic;
using Controllers;
using Core;
using Data.Resorces;
using Gameplay.Mood;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Units.Characters;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;
using UITools;

namespace UI.InfoPanels.NestedUIElements
{
    public class ProductionBar : ExtendedMonoBehavior, IResourcePanelsHolder
    {
        [SerializeField] private GameObject activeObject = default;
        [SerializeField] private GameObject waitingObject = default;
        [SerializeField] private GameObject lockedObject = default;
        [SerializeField] private Image activeFrame = default;
        [SerializeField] private Image waitingFrame = default;
        [SerializeField] private Transform neededResourcesParent = default;
        [SerializeField] private Transform producedResourcesParent = default;
        [SerializeField] private EventTriggerComponent eventTriggerComponent = default;
        [SerializeField] private ResourcePanel resourcePanelPrefab = default;
        [SerializeField] private ProductionCycle productionCyclePrefab = default;
        [SerializeField] private Image plusPrefab = default;

        private const string lockedProductionTooltipTranslationKey = "Code.lockedProduction.label";
        private const string unknownTranslationKey = "Code.tooltip.production.unknown";
        private const string hireWorkersTranslationKey = "Code.production.hireWorkers";
        private const string orTranslationKey = "Code.Production.Tooltip.Or";

        /// <summary>
        /// Raised with this bar on click; the owner decides what choosing the recipe means.
        /// </summary>
        public event Action<ProductionBar> OnClickAction;
        
        private ProductionData _productionData;
        public ProductionData ProductionData => _productionData;
        private ProductionWork _productionWork;
        private ResearchController _researchController;
        private MoodController _moodController;
        private ResourcePanel.Pool _resourcePanelsPool;
        private List<Image> _pluses;
        private List<ResourcePanel> _resourcePanels;
        private List<ProductionCycle> _productionCycles;
        /// <summary>
        /// Non-null only while this bar holds the tooltip; ChangeProgress and HideTooltip use it as
        /// that flag.
        /// </summary>
        private ProductionTooltip _productionTooltip;
        private InfoPanelController _infoPanelController;
        /// <summary>
        /// The stored flags let RefreshBar restore the highlight and waiting visuals after Clear
        /// has destroyed the cycles that showed them.
        /// </summary>
        private bool _isActive;
        private bool _isWaiting;
        public SpecificPanelInfo ParentInfoPanel { get; set; }

        private string _unknownText;
        private string _hireWorkersText;
        private string orText;

        public void Init(ResourcePanel.Pool resourcePanelPool, ProductionData productionData, ProductionWork productionWork, ResearchController researchController, MoodController moodController, InfoPanelController infoPanelController)
        {
            eventTriggerComponent.OnPointerEnterAction += ShowTooltip;
            eventTriggerComponent.OnPointerExitAction += HideTooltip;
            eventTriggerComponent.OnPointerClickAction += InvokeOnClickAction;
            _pluses = new List<Image>();
            _resourcePanels = new List<ResourcePanel>();
            _productionCycles = new List<ProductionCycle>();
            _productionData = productionData;
            _productionWork = productionWork;
            _researchController = researchController;
            _moodController = moodController;
            _resourcePanelsPool = resourcePanelPool;
            _infoPanelController = infoPanelController;
            // Flags and frames start off, so a caller that wants a highlighted bar must call
            // SetHighlight after Init.
            _isActive = false;
            _isWaiting = false;
            activeFrame.gameObject.SetActive(false);
            waitingFrame.gameObject.SetActive(false);
            RefreshBar();
            // Stays subscribed for the bar's lifetime; OnDestroyExplicitly removes it.
            _infoPanelController.OnCloseOrHidePanel += HandleCloseOrHidePanel;

            _unknownText = Language.LEManager.Get(unknownTranslationKey);
            _hireWorkersText = Language.LEManager.Get(hireWorkersTranslationKey);
            orText = Language.LEManager.Get(orTranslationKey);
        }

        public void RefreshBar()
        {
            // Returns the previous resource panels to the pool and destroys pluses and cycles
            // before rebuilding.
            Clear();

            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionData.Id))
            {
                // Only switches the locked overlay on; Unlock is what switches it off.
                lockedObject.SetActive(true);
            }

            var index = 0;
            foreach (KeyValuePair<ResourceData, float> productionCostPair in _productionData.GetCostPairs())
            {
                // A plus goes before each cost except the first, so three costs give panel, plus,
                // panel, plus, panel. The plus is instantiated before the panel is parented, and
                // SetParent appends, so the hierarchy keeps that order.
                if (index > 0)
                {
                    Image plus = Instantiate(plusPrefab, neededResourcesParent);
                    _pluses.Add(plus);
                }

                ResourcePanel resourcePanel = _resourcePanelsPool.Spawn();
                resourcePanel.SetResourcePanelsHolder(this);
                resourcePanel.SetBackgroundVisibility(false);
                resourcePanel.transform.SetParent(neededResourcesParent);
                // SetParent keeps the world scale by default, so the pooled panel's local scale is
                // reset to one under its new parent.
                resourcePanel.transform.localScale = Vector3.one;
                resourcePanel.gameObject.SetActive(true);
                resourcePanel.DragCaller.SetStatus(true);
                resourcePanel.TriggerValueVisibility(true);
                resourcePanel.SetRaycastTarget(false);
                // The crate holds the cost amount, and the same amount is passed as the value to
                // display.
                resourcePanel.SetResourceCrates(new Gameplay.GameResources.ResourceCrate(productionCostPair.Key.ResourceType, productionCostPair.Value), productionCostPair.Value, null);
                resourcePanel.SetResourceContainer(null);
                
                if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionData.Id))
                {
                    resourcePanel.Unlock();
                }
                else
                {
                    resourcePanel.Lock();
                }

                _resourcePanels.Add(resourcePanel);
                index++;
            }

            foreach (KeyValuePair<ResourceData, float> productionProfitPair in _productionData.GetProfitPairs())
            {
                ProductionCycle productionCycle = Instantiate(productionCyclePrefab, producedResourcesParent);
                productionCycle.Init(_productionData.Id, productionProfitPair.Key.ResourceType, productionProfitPair.Value);
                _productionCycles.Add(productionCycle);
            }
            
            // Applied in this order, a bar with both flags set ends with the waiting visuals
            // shown, because SetHighlight hides them and SetWaitingState then shows them again.
            SetHighlight(_isActive);
            SetWaitingState(_isWaiting);
        }

        public void CloseBar()
        {
            HideTooltip(null);
        }

        protected override void OnDestroyExplicitly()
        {
            Clear();
            eventTriggerComponent.OnPointerEnterAction -= ShowTooltip;
            eventTriggerComponent.OnPointerExitAction -= HideTooltip;
            eventTriggerComponent.OnPointerClickAction -= InvokeOnClickAction;
            _infoPanelController.OnCloseOrHidePanel -= HandleCloseOrHidePanel;
        }

        /// <summary>
        /// Reacts to every close or hide the controller reports, whichever panel it names.
        /// </summary>
        private void HandleCloseOrHidePanel(SpecificPanelInfo panel)
        {
            foreach (ProductionCycle productionCycle in _productionCycles)
            {
                productionCycle.HandleCloseOrHidePanel();
            }

            HideTooltip(null);
        }

        public void SetParentInfoPanel(SpecificPanelInfo infoPanel)
        {
            ParentInfoPanel = infoPanel;
        }

        /// <summary>
        /// All output cycles share one progress value; the tooltip's time is recomputed only while
        /// this bar holds it.
        /// </summary>
        public void ChangeProgress(float currentProgress)
        {
            for (int i = 0; i < _productionCycles.Count; i++)
            {
                _productionCycles[i].ChangeProgress(currentProgress);
            }

            if (_productionTooltip != null)
            {
                _productionTooltip.UpdateProductionTime(GetTimeLabel());
            }
        }

        /// <summary>
        /// Restores the idle look: no highlight, not waiting, progress 0.
        /// </summary>
        public void Restart()
        {
            SetHighlight(false);
            SetWaitingState(false);
            ChangeProgress(0);
        }

        public void Unlock()
        {
            lockedObject.SetActive(false);

            for (int i = 0; i < _productionCycles.Count; i++)
            {
                _productionCycles[i].Unlock();
            }
            
            for (int i = 0; i < _resourcePanels.Count; i++)
            {
                _resourcePanels[i].Unlock();
            }
        }

        /// <summary>
        /// Destroy is deferred, so destroyed pluses and cycles stay in the hierarchy until the end
        /// of the frame, while the lists are emptied at once.
        /// </summary>
        private void Clear()
        {
            HideTooltip(null);
                
            for (int i = _pluses.Count - 1; i >= 0; i--)
            {
                Destroy(_pluses[i].gameObject);
            }

            _pluses.Clear();
            
            for (int i = _resourcePanels.Count - 1; i >= 0; i--)
            {
                _resourcePanelsPool.Despawn(_resourcePanels[i]);
            }

            _resourcePanels.Clear();

            for (int i = _productionCycles.Count - 1; i >= 0; i--)
            {
                Destroy(_productionCycles[i].gameObject);
            }

            _productionCycles.Clear();
        }

        /// <summary>
        /// An active bar hides the waiting visuals but keeps _isWaiting, so a later SetWaitingState
        /// or RefreshBar can show them again.
        /// </summary>
        public void SetHighlight(bool isActive)
        {
            if (isActive)
            {
                waitingObject.SetActive(false);
                waitingFrame.gameObject.SetActive(false);
            }

            for (int i = 0; i < _productionCycles.Count; i++)
            {
                _productionCycles[i].SetHighlight(isActive);
            }
            
            activeObject.SetActive(isActive);
            activeFrame.gameObject.SetActive(isActive);
            _isActive = isActive;
        }

        public void SetWaitingState(bool isWaiting)
        {
            // Waiting visuals appear only for unlocked content, but the flag is stored either way,
            // so a RefreshBar after unlocking shows it.
            if (SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionData.Id))
            {
                waitingObject.SetActive(isWaiting);
                waitingFrame.gameObject.SetActive(isWaiting);
            }

            _isWaiting = isWaiting;
        }
        
        private void ShowTooltip(PointerEventData eventData)
        {
            if (_productionData == null)
            {
                return;
            }

            // Taken from the shared TooltipManager and kept in _productionTooltip until
            // HideTooltip or OnDisable release it.
            _productionTooltip = MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<ProductionTooltip>();

            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionData.Id))
            {
                var unlockingResearch = _researchController.GetResearchUnlockingContent(_productionData.Id);

                // With no unlocking research configured, the error is logged and nothing is shown;
                // the tooltip reference is already held, so a later HideTooltip still calls Hide
                // on it.
                if (unlockingResearch.Count == 0)
                {
                    Debug.LogError("Unlocking technology not configured for production: " + _productionData.Id);
                    return;
                }

                // Names are joined with the translated or word; two researches A and B give the
                // locked label, a colon, then A or B.
                var researchNamesText = new System.Text.StringBuilder();
                for (int i = 0; i < unlockingResearch.Count; i++)
                {
                    ResearchData researchData = _researchController.GetResearch(unlockingResearch[i]).GetResearchData();
                    
                    if (i > 0)
                    {
                        researchNamesText.Append(" " + orText + " ");
                    }

                    researchNamesText.Append(researchData.GetName());
                }

                _productionTooltip.Show(Language.LEManager.Get(lockedProductionTooltipTranslationKey)
                                        + ": " + researchNamesText);
            }
            else
            {
                // Show receives whether this recipe is the active one; the mood subscription keeps
                // the efficiency text current while the tooltip is open.
                _productionTooltip.Show(activeObject.gameObject.activeSelf);
                UpdateProductionTooltip();
                _productionTooltip.UpdateProductionTime(GetTimeLabel());
                _moodController.OnMoodLevelChanged += UpdateProductionTooltip;
            }
        }
        
        private void UpdateProductionTooltip()
        {
            if (_productionTooltip != null)
            {
                // Passes the worker count, mood efficiency and temperature efficiency for the
                // tooltip to format.
                _productionTooltip.UpdateProductionText(_productionWork.Workers.Count,
                    _moodController.GetCurrentWorkersEfficiencyModifier(),
                    _productionWork.GetTemperatureProductionEfficiencyModifier());
            }
        }
        
        private void InvokeOnClickAction(PointerEventData ped)
        {
            OnClickAction?.Invoke(this);
        }

        /// <summary>
        /// Does the same release as HideTooltip, without the _productionData check, so a disabled
        /// bar keeps neither the tooltip nor the mood handler.
        /// </summary>
        private void OnDisable()
        {
            if (_productionTooltip != null)
            {
                _moodController.OnMoodLevelChanged -= UpdateProductionTooltip;
                _productionTooltip.Hide(true);
                _productionTooltip = null;
            }
        }

        private void HideTooltip(PointerEventData eventData)
        {
            if (_productionData != null && _productionTooltip != null)
            {
                _moodController.OnMoodLevelChanged -= UpdateProductionTooltip;
                _productionTooltip.Hide(true);
                _productionTooltip = null;
            }
        }
        
        /// <summary>
        /// Returns an empty string when there is no data, the hire prompt when there are no
        /// workers, and the unknown text when temperature efficiency is almost zero, which also
        /// keeps that value out of the divisions below.
        /// </summary>
        private string GetTimeLabel()
        {
            if (_productionData == null)
            {
                return "";
            }
            
            if (_productionWork.Workers.Count == 0)
            {
                return _hireWorkersText;
            }
            // Fetches the shared tooltip again into _productionTooltip, so this call sets the
            // field whenever it gets this far.
            _productionTooltip = MonoBehaviourSingleton<TooltipManager>.Instance.GetTooltipByType<ProductionTooltip>();
            float productionEfficiency = _productionWork.GetTemperatureProductionEfficiencyModifier();

            if (productionEfficiency < 0.0001)
            {
                return _unknownText;
            }

            float timePerWorker;
            // A locked recipe shows the full production time; an unlocked one shows only what is
            // left of the current run.
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(_productionData.Id))
            {
                timePerWorker = _productionData.GetProductionTime () /
                                _moodController.GetCurrentWorkersEfficiencyModifier() / productionEfficiency / _productionWork.Workers.Count;
                timePerWorker /= (Controllers.Time.TimeController.DayLengthInSeconds / 24f);
                return GetTimeAsString(timePerWorker);
            }
            
            // Seconds left are divided by mood efficiency, temperature efficiency and worker
            // count, then by seconds per in-game hour. Example: production time 120, current 30,
            // both modifiers 1 and 2 workers give 45 s; with DayLengthInSeconds 240 an hour lasts
            // 10 s, so the result is 4.5 hours.
            timePerWorker = (_productionData.GetProductionTime() - _productionWork.CurrentProductionTime) /
                            _moodController.GetCurrentWorkersEfficiencyModifier() / productionEfficiency / _productionWork.Workers.Count;
            timePerWorker /= (Controllers.Time.TimeController.DayLengthInSeconds / 24f);
            return GetTimeAsString(timePerWorker);
        }

        /// <summary>
        /// Splits fractional hours into whole hours and minutes: 4.5 gives 4h 30m, and 3.0 gives 3h
        /// with no minutes part.
        /// </summary>
        private string GetTimeAsString(float time)
        {
            string timeResult;
            // minutes
            int minutes = Mathf.FloorToInt(60 * (time - Mathf.FloorToInt(time)));
            // hours
            timeResult = NumbersContainer.GetFloatAsString(Mathf.FloorToInt(time)) + "h";

            if (minutes != 0)
            {
                timeResult += " " + NumbersContainer.GetNumberAsString(minutes) + "m";
            }

            return timeResult;
        }
    }
}
