/*
 * Drives one research panel for a group such as technology or law. Initialize builds the panel,
 * and CreateResearchTypeView adds its category tabs. DisplayResearchInfo marks the chosen node in
 * the tree under the root ResearchView, counts adapted research centers, and hands off to one
 * Display method per research state. Each of those methods shows or hides the same shared labels,
 * cost, progress bar and button. _displayedResearch holds the shown research, whose
 * OnResearchUpdated event feeds the progress bar while it runs. The button starts or cancels that
 * research and redraws it, and OpenPanel and ClosePanel switch the blur and keyboard controller as
 * a pair.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Gameplay.Buildings;
using Gameplay.Mood;
using UnityEngine;
using UnityEngine.UI;
using Controllers;
using Controllers.Time;
using DG.Tweening;
using GameInput;
using Language;
using TMPro;
using UI;
using UI.Tooltips;
using UITools;
using Zenject;

namespace Gameplay.Research.UI
{
    public class ResearchPanel : MonoBehaviour
    {
        /// <summary>
        /// Parent under which CreateResearchTypeView places each category tab.
        /// </summary>
        [SerializeField] private GameObject researchTypeViewParent;
        
        [SerializeField] private Image flagIcon;
        [SerializeField] private TextMeshProUGUI headerText;
        /// <summary>
        /// Returned by GetTreeRoot as the transform the research tree hangs under.
        /// </summary>
        [SerializeField] private RectTransform rootPosition;
        [SerializeField] private EventTriggerComponent closeButton;
        /// <summary>
        /// Its rect width is what GetTreeWidth reports.
        /// </summary>
        [SerializeField] private RectTransform treePanel;
        [SerializeField] private Blur blur;
        [SerializeField] private CanvasGroup mainCanvasGroup;

        /// <summary>
        /// Shown only for the technology group; Initialize hides it for every other group.
        /// </summary>
        [SerializeField] private GameObject scientificMaterialsParent;
        [SerializeField] private GameObject researchInfoParent;

        [SerializeField] private TextMeshProUGUI scientificMaterialsCounter;
        [SerializeField] private TextMeshProUGUI categoriesLabel;
        [SerializeField] private TextMeshProUGUI researchName;
        [SerializeField] private TextMeshProUGUI researchDescription;
        [SerializeField] private TextMeshProUGUI researchTimeLabel;
        [SerializeField] private TextMeshProUGUI researchTime;
        [SerializeField] private Image researchCostImage;
        [SerializeField] private TextMeshProUGUI researchCostLabel;
        [SerializeField] private TextMeshProUGUI researchCost;
        [SerializeField] private Image researchMaterialsIcon;
        [SerializeField] private Image researchPicture;
        /// <summary>
        /// Used as the materials icon for every research whose group is not law; lawsIcon is used
        /// for law research.
        /// </summary>
        [SerializeField] private Sprite technologyIcon;
        [SerializeField] private Sprite lawsIcon;
        [SerializeField] private Button researchButton;
        [SerializeField] private TextMeshProUGUI researchButtonText;
        [SerializeField] private ProgressBarTextValue progressBar;
        [SerializeField] private TextMeshProUGUI researchWarningLabel;
        [SerializeField] private TextMeshProUGUI researchCompletedLabel;
        [SerializeField] private TextMeshProUGUI researchUnavailableLabel;
        /// <summary>
        /// Lock overlay, switched on only by DisplayLockedResearch.
        /// </summary>
        [SerializeField] private GameObject lockedImage;
        [SerializeField] private TooltipTriggerUI resourceTooltipTrigger;
        
        /// <summary>
        /// One tab per research type added through CreateResearchTypeView; the list is created in
        /// Initialize, so Initialize must run before any tab is added, highlighted or cleared.
        /// </summary>
        private List<ResearchTypeView> _researchTypeViews;

        private ResearchView _rootResearchView;
        
        private ResearchTypeView.Factory _researchTypeViewFactory;
        private ResearchGroup _researchGroup;
        /// <summary>
        /// Research currently shown in the info area, or null before the first DisplayResearchInfo;
        /// its OnResearchUpdated handler must be removed when another research is shown or the
        /// panel closes, or a hidden research would keep writing to the progress bar.
        /// </summary>
        private Research _displayedResearch;

        private ResearchController _researchController;
        private MoodController _moodController;
        private KeyboardControllersManager _keyboardControllersManager;
        private BuildingsController _buildingsController;

        /// <summary>
        /// Last amount passed to UpdateScientificMaterials; DisplayUnlockedResearch compares it
        /// with the research cost to pick a warning, and it starts at 0, so nothing with a positive
        /// cost counts as affordable before the first update.
        /// </summary>
        private float _scientificMaterialsCounter;

        /// <summary>
        /// Localization keys resolved through LEManager.Get, nearly all of them once in
        /// SetTranslateText.
        /// </summary>
        private const string researchCostLabelKey = "ResearchTooltip_ResearchCost_Label";
        private const string progressTranslationKey = "Code.infoPanels.label.workProgress";
        private const string estimatedTranslationKey = "Code.researchPanel.estimatedResearchTime";
        private const string startResearchTranslationKey = "Code.researchPanel.startResearch";
        private const string cancelResearchTranslationKey = "Code.researchPanel.cancelResearch";
        private const string noScientificMaterialsTranslationKey = "Code.researchPanel.notEnoughMaterials";
        private const string researchCompletedTranslationKey = "Code.researchPanel.researchCompleted";
        private const string researchUnavailableTranslationKey = "Code.researchPanel.researchUnavailable";
        private const string scientificMaterialsTranslationKey = "res_scientificmaterial";
        private const string minimumTranslationKey = "Code.research.minimum";
        private const string categoriesTranslationKey = "Code.research.categories_label";
        private const string noResearchCenterTranslationKey = "Code.researchPanel.NoResearchCenter";
        private const string noScientistsTranslationKey = "Code.researchPanel.HireScientists";

        /// <summary>
        /// Translated strings cached by SetTranslateText for texts that are swapped at runtime
        /// depending on the research state.
        /// </summary>
        private string _startResearchText;
        private string _cancelResearchText;
        private string _noScientificMaterialsText;
        private string _noResearchCenterText;
        private string _noScientistsText;

        /// <summary>
        /// Raised with this panel's group when the close button is clicked; the click itself does
        /// not hide the panel.
        /// </summary>
        public event Action<ResearchGroup> OnPanelClose;


        private void OnDestroy()
        {
            // Removes the close button handler that Initialize attaches.
            closeButton.OnPointerClickAction -= ClosePanel;
        }

        /// <summary>
        /// Called through Zenject injection; it writes translated texts and hooks the research
        /// button, so the serialized UI references must already be assigned.
        /// </summary>
        [Inject]
        public void Construct(ResearchTypeView.Factory researchTypeViewFactory, ResearchController researchController,
            MoodController moodController, KeyboardControllersManager keyboardControllersManager, BuildingsController buildingsController)
        {
            _researchTypeViewFactory = researchTypeViewFactory;
            _researchController = researchController;
            _moodController = moodController;
            _keyboardControllersManager = keyboardControllersManager;
            _buildingsController = buildingsController;
            
            SetTranslateText();
            _displayedResearch = null;

            // Attached once here, while the close button handler is attached in Initialize.
            researchButton.onClick.AddListener(OnResearchButtonClick);

            _scientificMaterialsCounter = 0f;
        }

        /// <summary>
        /// Sets the header, icon and tree root, and leaves the panel inactive until OpenPanel; it
        /// also creates a fresh tab list.
        /// </summary>
        public void Initialize(Sprite iconSprite, string headerName, ResearchView rootResearchView, ResearchGroup group)
        {
            _researchTypeViews = new List<ResearchTypeView>();
            closeButton.OnPointerClickAction += ClosePanel;

            flagIcon.sprite = iconSprite;
            headerText.text = headerName;
            _rootResearchView = rootResearchView;

            gameObject.SetActive(false);

            _researchGroup = group;

            // Only the technology panel shows the scientific materials counter; its tooltip id is
            // the translated resource name.
            if (group == ResearchGroup.technology)
            {
                scientificMaterialsParent.SetActive(true);
                resourceTooltipTrigger.SetId(LEManager.Get(scientificMaterialsTranslationKey));
            }
            else scientificMaterialsParent.SetActive(false);
        }

        /// <summary>
        /// Creates a tab through the Zenject factory and parents it without keeping its world
        /// position, so it follows the layout of researchTypeViewParent; the tab then binds itself
        /// to the type and to this panel.
        /// </summary>
        public void CreateResearchTypeView(ResearchType researchType)
        {
            ResearchTypeView newView = _researchTypeViewFactory.Create();
            newView.transform.SetParent(researchTypeViewParent.transform, false);
            newView.AssignResearchType(this, researchType);
            
            _researchTypeViews.Add(newView);
        }

        /// <summary>
        /// Shows or hides the info block and the research picture together.
        /// </summary>
        public void SetResearchInfoVisibility(bool isVisible)
        {
            researchInfoParent.gameObject.SetActive(isVisible);
            researchPicture.gameObject.SetActive(isVisible);
        }

        /// <summary>
        /// Refreshes the info area for a research and makes it the displayed one. Tree nodes are
        /// looked up by ID from the root view and may be missing, in which case that mark is
        /// skipped. The previous research's progress handler is removed before the state branch
        /// because DisplayOngoingResearch adds it again, so showing the same ongoing research twice
        /// still leaves one subscription.
        /// </summary>
        public void DisplayResearchInfo(Research researchToDisplay)
        {
            ResearchView displayedResearchView = _rootResearchView.SearchForResearchView(researchToDisplay.GetID());
            if (displayedResearchView != null) displayedResearchView.MarkDisplayed(true);

            // Skipped when the same research is shown again, so its node stays marked.
            if (researchToDisplay != _displayedResearch && _displayedResearch != null) //unmarks last displayed research
            {
                displayedResearchView = _rootResearchView.SearchForResearchView(_displayedResearch.GetID());
                
                if (displayedResearchView != null) displayedResearchView.MarkDisplayed(false);
            }

            if (_displayedResearch != null)
            {
                _displayedResearch.OnResearchUpdated -= SetResearchProgress;
            }
            
            researchMaterialsIcon.sprite = researchToDisplay.Group == ResearchGroup.law ? lawsIcon : technologyIcon;
            
            ResearchData researchData = researchToDisplay.GetResearchData();

            researchName.text = researchData.GetName();
            researchDescription.text = researchData.GetDescription();
            researchPicture.sprite = researchData.PictureSprite;
            
            // The research center count gates the time estimate and the warnings; a null list
            // counts as zero centers.
            List<Building> researchCenters = _buildingsController.GetAdaptedBuildingsOfType("bld_research_center");
            
            int researchCenterCount = 0;
            
            if (researchCenters != null)
            {
                researchCenterCount = researchCenters.Count;
            }
            
            switch (researchToDisplay.ResearchState)
            {
                case ResearchStates.unlocked:
                    DisplayUnlockedResearch(researchToDisplay, researchData, researchCenterCount);
                    break;

                case ResearchStates.being_researched:
                    DisplayOngoingResearch(researchToDisplay, researchData, researchCenterCount);
                    break;

                case ResearchStates.completed:
                    DisplayCompletedResearch();
                    break;

                case ResearchStates.locked:
                    DisplayLockedResearch(researchToDisplay, researchData, researchCenterCount);
                    break;
                
                case ResearchStates.unavailable:
                    DisplayUnavailableResearch();
                    break;
            }

            // Assigned last, so the steps above can still compare against and unhook the previous
            // research.
            _displayedResearch = researchToDisplay;
        }

        public ResearchGroup GetResearchGroup()
        {
            return _researchGroup;
        }

        /// <summary>
        /// Clears the highlight on every tab; a tab calls this before highlighting itself, so only
        /// one tab looks selected after a click.
        /// </summary>
        public void UnhighlightResearchTypes()
        {
            foreach (ResearchTypeView researchTypeView in _researchTypeViews)
            {
                researchTypeView.Unhighlight();
            }
        }

        public Transform GetTreeRoot()
        {
            return rootPosition.transform;
        }

        public ResearchView GetRootResearchView()
        {
            return _rootResearchView;
        }

        public float GetTreeWidth()
        {
            return treePanel.rect.width;
        }

        /// <summary>
        /// Stores the amount for the affordability check and prints it with at most one decimal,
        /// e.g. 12.34 shows as 12.3 and 5 as 5. The shown research is not redrawn here, so its
        /// warning changes on the next DisplayResearchInfo.
        /// </summary>
        public void UpdateScientificMaterials(float amount)
        {
            _scientificMaterialsCounter = amount;
            scientificMaterialsCounter.text = amount.ToString("0.#");
        }

        /// <summary>
        /// Highlights every tab whose type ID matches, without clearing the other tabs first.
        /// </summary>
        public void HighlightResearchType(ResearchTypeID researchTypeId)
        {
            foreach (ResearchTypeView researchTypeView in _researchTypeViews)
            {
                if (researchTypeView.ResearchType == researchTypeId)
                {
                    researchTypeView.Highlight();
                }
            }
        }

        /// <summary>
        /// After activation the canvas group fades from 0 to 1 over 0.25 seconds; the keyboard
        /// controller switched here is restored by ClosePanel.
        /// </summary>
        public void OpenPanel()
        {
            gameObject.SetActive(true);
            blur.MakeBlur();
            _keyboardControllersManager.SetKeyboardController<ResearchPanelKeyboardController>();

            mainCanvasGroup.alpha = 0;
            mainCanvasGroup.DOFade(1f, 0.25f);
        }

        /// <summary>
        /// Hides the tree views and tab highlights, unhooks the displayed research's progress
        /// handler, and hands the keyboard back to the previous controller, undoing OpenPanel.
        /// </summary>
        public void ClosePanel()
        {
            _rootResearchView.HideAll();
            UnhighlightResearchTypes();
            
            if (_displayedResearch != null)
            {
                _displayedResearch.OnResearchUpdated -= SetResearchProgress;
            }

            gameObject.SetActive(false);
            blur.Hide();
            _keyboardControllersManager.SetPreviousKeyboardController();
        }

        /// <summary>
        /// Stops at the first tab whose type ID matches.
        /// </summary>
        public void MarkaResearchTypeViewBeingResearched(ResearchTypeID researchTypeId, bool isBeingResearched)
        {
            for(int i = 0; i < _researchTypeViews.Count; i++)
            {
                if (_researchTypeViews[i].ResearchType == researchTypeId)
                {
                    _researchTypeViews[i].SetBeingResearched(isBeingResearched);
                    break;
                }
            }
        }

        /// <summary>
        /// Close button handler; it only raises OnPanelClose, leaving the actual closing to whoever
        /// listens, and is separate from the public ClosePanel overload.
        /// </summary>
        private void ClosePanel(UnityEngine.EventSystems.PointerEventData eventData)
        {
            OnPanelClose?.Invoke(_researchGroup);
        }

        /// <summary>
        /// Shows an estimate only with at least one research center and one scientist, which also
        /// keeps the division by ScientistsNumber above zero.
        /// </summary>
        private void DisplayResearchTime(Research researchToDisplay, ResearchData researchData, int researchCenterCount)
        {
            _buildingsController.GetAdaptedBuildingsOfType("bld_research_center");

            if (researchCenterCount > 0 && _researchController.ScientistsNumber > 0)
            {
                researchTime.gameObject.SetActive(true);
                researchTimeLabel.gameObject.SetActive(true);

                // Remaining work is divided by the mood efficiency and the scientist count, e.g.
                // total 1000, current 400, efficiency 1.5 and 4 scientists give 600 / 1.5 / 4 =
                // 100.
                float remainingResearchTime = (researchData.TotalResearchTime - researchToDisplay.CurrentResearchTime)
                                              / _moodController.GetCurrentWorkersEfficiencyModifier()
                                              / _researchController.ScientistsNumber;

                //change unit for hours
                remainingResearchTime /= TimeController.DayLengthInSeconds / 24f;

                // The value is now in in-game hours; for example, with a 240 second day one hour
                // is 10 seconds, so 100 becomes 10 hours.
                researchTime.text = GetResearchTimeAsString(remainingResearchTime);
            }
            else
            {
                researchTime.gameObject.SetActive(false);
                researchTimeLabel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Layout for research that can be started. The cost shows only while unpaid. If the
        /// research is paid or affordable, a warning appears only when centers or scientists are
        /// missing, with the center message taking precedence; otherwise the missing-materials
        /// warning is shown.
        /// </summary>
        private void DisplayUnlockedResearch(Research researchToDisplay, ResearchData researchData, int researchCenterCount)
        {
            DisplayResearchTime(researchToDisplay, researchData, researchCenterCount);

            researchCompletedLabel.gameObject.SetActive(false);
            researchUnavailableLabel.gameObject.SetActive(false);
            lockedImage.SetActive(false);

            researchWarningLabel.gameObject.SetActive(false);

            if (!researchToDisplay.WasPayed)
            {
                researchCost.gameObject.SetActive(true);
                researchCostImage.gameObject.SetActive(true);
                researchCostLabel.gameObject.SetActive(true);
                researchCost.text = NumbersContainer.GetNumberAsString(researchData.NeededScientificMaterials);
            }
            else
            {
                researchCost.gameObject.SetActive(false);
                researchCostImage.gameObject.SetActive(false);
                researchCostLabel.gameObject.SetActive(false);
            }

            if (_scientificMaterialsCounter >= researchData.NeededScientificMaterials
                || researchToDisplay.WasPayed)
            {
                if (researchCenterCount <= 0 || _researchController.ScientistsNumber <= 0)
                {
                    if (researchCenterCount == 0)
                    {
                        researchWarningLabel.text = _noResearchCenterText;
                    }
                    else if (_researchController.ScientistsNumber == 0)
                    {
                        researchWarningLabel.text = _noScientistsText;
                    }

                    researchWarningLabel.gameObject.SetActive(true);
                }
            }
            else
            {
                researchWarningLabel.text = _noScientificMaterialsText;
                researchWarningLabel.gameObject.SetActive(true);
            }

            // The progress bar appears only once some research time has accrued; research with no
            // progress hides it.
            if (researchToDisplay.CurrentResearchTime > 0)
            {
                progressBar.gameObject.SetActive(true);
                SetResearchProgress(researchToDisplay.CurrentResearchTime, researchData.TotalResearchTime);
                progressBar.SetPercentProgressLabel(researchToDisplay.CurrentResearchTime / researchData.TotalResearchTime);
            }
            else
            {
                progressBar.gameObject.SetActive(false);
            }

            researchButtonText.text = _startResearchText;
            researchButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Layout for running research: cost hidden, progress bar always shown, button set to
        /// cancel, and the same center and scientist warnings as for unlocked research.
        /// </summary>
        private void DisplayOngoingResearch(Research researchToDisplay, ResearchData researchData, int researchCenterCount)
        {
            DisplayResearchTime(researchToDisplay, researchData, researchCenterCount);

            researchCompletedLabel.gameObject.SetActive(false);

            researchWarningLabel.gameObject.SetActive(false);

            if (researchCenterCount <= 0 || _researchController.ScientistsNumber <= 0)
            {
                if (researchCenterCount == 0)
                {
                    researchWarningLabel.text = _noResearchCenterText;
                }
                else if (_researchController.ScientistsNumber == 0)
                {
                    researchWarningLabel.text = _noScientistsText;
                }

                researchWarningLabel.gameObject.SetActive(true);
            }

            researchUnavailableLabel.gameObject.SetActive(false);
            lockedImage.SetActive(false);

            researchCost.gameObject.SetActive(false);
            researchCostImage.gameObject.SetActive(false);
            researchCostLabel.gameObject.SetActive(false);

            progressBar.gameObject.SetActive(true);
            // Fills the bar at once; later values arrive through the OnResearchUpdated
            // subscription added below.
            SetResearchProgress(researchToDisplay.CurrentResearchTime, researchData.TotalResearchTime);

            researchButtonText.text = _cancelResearchText;

            //updates research progress on currently displayed research
            researchToDisplay.OnResearchUpdated += SetResearchProgress;
            researchButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Completed research shows only its completed label, with time, cost, warning, progress
        /// and button all hidden.
        /// </summary>
        private void DisplayCompletedResearch()
        {
            researchTime.gameObject.SetActive(false);
            researchTimeLabel.gameObject.SetActive(false);

            researchCompletedLabel.gameObject.SetActive(true);
            researchUnavailableLabel.gameObject.SetActive(false);
            lockedImage.SetActive(false);

            researchCost.gameObject.SetActive(false);
            researchCostImage.gameObject.SetActive(false);
            researchCostLabel.gameObject.SetActive(false);

            lockedImage.SetActive(false);
            researchWarningLabel.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);

            researchButton.gameObject.SetActive(false);
        }

        /// <summary>
        /// Locked research shows the lock image, its cost, the time estimate and the start text,
        /// but no warning or progress bar; OnResearchButtonClick acts only on unlocked and ongoing
        /// research, so clicking here changes nothing.
        /// </summary>
        private void DisplayLockedResearch(Research researchToDisplay, ResearchData researchData, int researchCenterCount)
        {
            DisplayResearchTime(researchToDisplay, researchData, researchCenterCount);

            researchCompletedLabel.gameObject.SetActive(false);
            researchUnavailableLabel.gameObject.SetActive(false);
            lockedImage.SetActive(true);

            researchCost.gameObject.SetActive(true);
            researchCostImage.gameObject.SetActive(true);
            researchCostLabel.gameObject.SetActive(true);

            researchCost.text = NumbersContainer.GetNumberAsString(researchData.NeededScientificMaterials);

            lockedImage.SetActive(true);

            researchButtonText.text = _startResearchText;

            researchWarningLabel.gameObject.SetActive(false);
            progressBar.gameObject.SetActive(false);

            researchButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Unavailable research shows its label and hides time, cost, warning and progress.
        /// </summary>
        private void DisplayUnavailableResearch()
        {
            researchTime.gameObject.SetActive(false);
            researchTimeLabel.gameObject.SetActive(false);

            researchCompletedLabel.gameObject.SetActive(false);
            researchUnavailableLabel.gameObject.SetActive(true);
            lockedImage.SetActive(false);

            researchCost.gameObject.SetActive(false);
            researchCostImage.gameObject.SetActive(false);
            researchCostLabel.gameObject.SetActive(false);

            lockedImage.SetActive(false);
            researchWarningLabel.gameObject.SetActive(false);
            
            progressBar.gameObject.SetActive(false);
            researchButton.gameObject.SetActive(true);
        }

        /// <summary>
        /// Resolves panel texts once: strings swapped by state go into the cached fields, fixed
        /// labels are written directly, and the categories label gets a trailing colon.
        /// </summary>
        private void SetTranslateText()
        {
            researchCostLabel.text = LEManager.Get(researchCostLabelKey);
            progressBar.SetName(LEManager.Get(progressTranslationKey));
            researchTimeLabel.text = LEManager.Get(estimatedTranslationKey);
            _startResearchText = LEManager.Get(startResearchTranslationKey);
            _cancelResearchText = LEManager.Get(cancelResearchTranslationKey);
            researchCompletedLabel.text = LEManager.Get(researchCompletedTranslationKey);
            researchUnavailableLabel.text = LEManager.Get(researchUnavailableTranslationKey);
            categoriesLabel.text = LEManager.Get(categoriesTranslationKey) + ":";
            _noScientificMaterialsText = LEManager.Get(noScientificMaterialsTranslationKey);
            _noResearchCenterText = LEManager.Get(noResearchCenterTranslationKey);
            _noScientistsText = LEManager.Get(noScientistsTranslationKey);
        }

        /// <summary>
        /// Does nothing without a displayed research, at least one research center and one
        /// scientist, or for states other than unlocked and being researched. After starting or
        /// cancelling it redraws the same research, so the layout and the progress subscription
        /// follow the new state.
        /// </summary>
        private void OnResearchButtonClick()
        {
            if (_displayedResearch == null) return;

            if (_buildingsController.GetAdaptedBuildingsOfType("bld_research_center").Count <= 0
                || _researchController.ScientistsNumber <= 0) return;

            if (_displayedResearch.ResearchState == ResearchStates.unlocked)
            {
                _displayedResearch.HandleResearchButtonClick();
                DisplayResearchInfo(_displayedResearch);
            }
            else if (_displayedResearch.ResearchState == ResearchStates.being_researched)
            {
                _displayedResearch.HandleCancelClick();
                DisplayResearchInfo(_displayedResearch);
            }
        }

        /// <summary>
        /// Splits fractional hours into whole hours and floored minutes and drops the minutes part
        /// when it is zero; e.g. 2.5 gives 2h 30m, 3.0 gives 3h and 2.999 gives 2h 59m, with the
        /// digits formatted by NumbersContainer.
        /// </summary>
        private string GetResearchTimeAsString(float remainingResearchTime)
        {
            int minutes = Mathf.FloorToInt(60f
                                           * ((remainingResearchTime - Mathf.FloorToInt(remainingResearchTime))));
            
            StringBuilder timeString = new StringBuilder();
            timeString.Append(NumbersContainer.GetFloatAsString(Mathf.FloorToInt(remainingResearchTime)));
            timeString.Append("h");

            if (minutes != 0)
            {
                timeString.Append(" ");
                timeString.Append(NumbersContainer.GetNumberAsString(minutes));
                timeString.Append("m");
            }

            return timeString.ToString();
        }

        /// <summary>
        /// Matches the OnResearchUpdated signature and sets the bar to current over max, e.g. 300
        /// of 1200 gives 0.25.
        /// </summary>
        private void SetResearchProgress(float currentResearchProgress, float maxResearchProgress)
        {
            float progressValue = currentResearchProgress / maxResearchProgress;

            progressBar.SetPercentProgressLabel(progressValue);
        }
    }
}
