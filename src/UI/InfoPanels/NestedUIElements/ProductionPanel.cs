/*
 * Lists every production of a structure's ProductionWork as a ProductionBar, highlights the
 * running one, marks the queued one as waiting, and forwards progress to the running bar.
 * ShowModuleWithStructure calls SetProduction, which first detaches from and clears any previous
 * work, then builds the bars and subscribes to progress, production-change and research-completion
 * events; OnPanelClose detaches again. Clicking a locked bar opens the research screen on its
 * first unlocking research, and clicking an unlocked bar toggles it as the next production.
 * Completed research unlocks matching bars and rebuilds all of them.
 */
using System.Collections;
using System.Collections.Generic;
using Gameplay.Mood;
using Gameplay.Production;
using Gameplay.Research;
using Gameplay.Research.UI;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using Controllers;

namespace UI.InfoPanels.NestedUIElements
{
    public class ProductionPanel : ModulePanelWithStructure
    {
        [SerializeField] private ProductionBar productionBarPrefab = default;
        [SerializeField] private RectTransform productionBarsParent = default;
        [SerializeField] private TextMeshProUGUI panelLabel = default;
        [SerializeField] private string panelLabelKey = default;
        [SerializeField] protected ScrollRect storageScrollRect = default;
        
        [Inject] private ResearchController _researchController;
        [Inject] private ResearchCanvas _researchCanvas;
        [Inject] private ResourcePanel.Pool _resourcePanelsPool;
        [Inject] private MoodController _moodController;
        [Inject] private InfoPanelController _infoPanelController;
        
        private readonly List<ProductionBar> _productionBars = new List<ProductionBar>();
        /// <summary>
        /// The bar that receives progress updates; null when no production matched yet or after
        /// ClearPanel.
        /// </summary>
        private ProductionBar _currentProduction;
        private ProductionWork _productionWork;

        private string panelLabelText;

        public void Awake()
        {
            panelLabelText = Language.LEManager.Get(panelLabelKey);
        }

        /// <summary>
        /// Click handlers are removed before destruction; Destroy is deferred, so the objects
        /// remain until the end of the frame.
        /// </summary>
        public void ClearPanel()
        {
            for (int i = _productionBars.Count - 1; i >= 0; i--)
            {
                _productionBars[i].OnClickAction -= OnProductionBarClicked;
                Destroy(_productionBars[i].gameObject);
            }
            
            _productionBars.Clear();
            _currentProduction = null;
        }

        public override void OnPanelClose()
        {
            // Nothing has been subscribed before a work is set.
            if (_productionWork == null)
            {
                return;
            }

            _productionWork.OnProgressUpdated -= SetProductionProgressBar;
            _productionWork.OnProductionDataChange -= OnProductionChanged;
            _researchController.OnResearchCompleted -= CheckCompletedResearch;
            
            for (int i = 0; i < _productionBars.Count; i++)
            {
                // Only hides each bar's tooltip; the bars themselves remain until ClearPanel.
                _productionBars[i].CloseBar();
            }
        }

        private void SetProductionProgressBar(float progress)
        {
            if (_currentProduction == null)
            {
                return;
            }
            
            _currentProduction.ChangeProgress(progress);
        }

        private void OnProductionBarClicked(ProductionBar newProduction)
        {
            // Locked bars never change production; with no unlocking research configured, the
            // click does nothing.
            if (!SaveHandler.SaveData.ContentStateController.IsContentUnlocked(newProduction.ProductionData.Id))
            {
                var unlockingResearch = _researchController.GetResearchUnlockingContent(newProduction.ProductionData.Id);

                if (unlockingResearch.Count > 0)
                {
                    _researchCanvas.DisplayResearch(unlockingResearch[0]);
                }

                return;
            }

            // Clicking the bar that is already queued as next cancels that queue; any other
            // unlocked bar goes to ChangeProduction. The waiting marks on all bars are then
            // recomputed.
            if (_productionWork.IsNextProduction(newProduction.ProductionData))
            {
                _productionWork.CancelNextProduction();
            }
            else
            {
                _productionWork.ChangeProduction(newProduction.ProductionData);
            }

            RefreshWaitingState();
        }

        private void RefreshWaitingState()
        {
            foreach (ProductionBar productionBar in _productionBars)
            {
                productionBar.SetWaitingState(_productionWork.IsNextProduction(productionBar.ProductionData));
            }
        }

        private void SetProduction(ProductionWork productionWork)
        {
            // OnPanelClose works on the old _productionWork, so it must run before the field is
            // replaced to drop the old subscriptions.
            OnPanelClose();
            ClearPanel();
            _productionWork = productionWork;

            // A structure without production work leaves the panel empty and unsubscribed.
            if (_productionWork == null)
            {
                return;
            }

            ClearPanel();
            for (int i = 0; i < _productionWork.Data.productions.Count; i++)
            {
                bool isCurrentProduction = _productionWork.IsCurrentProduction(_productionWork.Data.productions[i]);
                if (isCurrentProduction && gameObject.activeInHierarchy)
                {
                    // The scroll target is 1 - (i + 1) / count: with 4 productions and the current
                    // one at index 1 it is 0.5, and at index 3 it is 0. StartCoroutine needs an
                    // active object, which is why activeInHierarchy is checked.
                    StartCoroutine(FixScrollRects(1f - (i + 1f) / _productionWork.Data.productions.Count));
                }

                AddProductionBar(_productionWork.Data.productions[i], isCurrentProduction,
                    _productionWork.IsNextProduction(_productionWork.Data.productions[i]));
            }

            _researchController.OnResearchCompleted += CheckCompletedResearch;
            _productionWork.OnProductionDataChange += OnProductionChanged;
            _productionWork.OnProgressUpdated += SetProductionProgressBar;
            // Pushes the current progress once, so the running bar shows it before the first
            // OnProgressUpdated event.
            SetProductionProgressBar(_productionWork.Progress);
        }

        /// <summary>
        /// A bar is unlocked when the completed research is one of its unlocking researches, and if
        /// no production is selected yet, that recipe is started. Every bar is rebuilt afterwards,
        /// whether it matched or not.
        /// </summary>
        private void CheckCompletedResearch(Gameplay.Research.Research completedResearch)
        {
            for (int i = 0; i < _productionBars.Count; i++)
            {
                var unlockingResearch = _researchController.GetResearchUnlockingContent(_productionBars[i].ProductionData.Id);

                for (int j = 0; j < unlockingResearch.Count; j++)
                {
                    if (completedResearch.GetID() == unlockingResearch[j])
                    {
                        _productionBars[i].Unlock();

                        if (_productionWork.ProductionData == null)
                        {
                            _productionWork.ChangeProduction(_productionBars[i].ProductionData);
                        }

                        break;
                    }
                }

                _productionBars[i].RefreshBar();
            }
        }

        private void AddProductionBar(ProductionData productionData, bool isCurrentProduction, bool isWaitingProduction)
        {
            ProductionBar spawned = Instantiate(productionBarPrefab,
                productionBarsParent);
            spawned.OnClickAction += OnProductionBarClicked;
            // Init resets the highlight and waiting state, so SetHighlight and SetWaitingState
            // must come after it.
            spawned.Init(_resourcePanelsPool, productionData, _productionWork, _researchController, _moodController, _infoPanelController);

            if (isCurrentProduction)
            {
                _currentProduction = spawned;
                _currentProduction.SetHighlight(true);
            }
            if (isWaitingProduction)
            {
                spawned.SetWaitingState(true);
            }

            _productionBars.Add(spawned);
        }

        /// <summary>
        /// Every bar is restarted, which also clears all waiting marks; the bar whose data is the
        /// same object as obj becomes current and gets the live progress. If none matches,
        /// _currentProduction keeps the previous bar.
        /// </summary>
        private void OnProductionChanged(ProductionData obj)
        {
            foreach (var productionBar in _productionBars)
            {
                productionBar.Restart();

                if (productionBar.ProductionData == obj)
                {
                    _currentProduction = productionBar;
                    productionBar.SetHighlight(true);
                    _currentProduction.ChangeProgress(_productionWork.Progress);
                }
            }
        }

        private IEnumerator FixScrollRects(float positionValue)
        {
            // Waits for the end of the frame so the new bars are laid out before the position is
            // set.
            yield return new WaitForEndOfFrame();
            storageScrollRect.verticalNormalizedPosition = positionValue;
        }

        public override void ShowModuleWithStructure(Gameplay.Rebuilding.Structure structure)
        {
            // Starts at the top; a pending FixScrollRects overrides this at the end of the frame.
            storageScrollRect.verticalNormalizedPosition = 1;
            SetProduction(structure.ProductionWork);

            panelLabel.text = panelLabelText + ":";
        }
    }
}
