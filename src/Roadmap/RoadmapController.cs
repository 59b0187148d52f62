/*
 * Drives the roadmap panel. Awake builds the feature cells from RoadmapConfig and compares the
 * config's hash with the value stored in PlayerPrefs to decide whether the panel should open
 * automatically. Start wires the menu and OK buttons, then either opens the panel after half a
 * second or waits for the decision popup to hide first. ShowRoadmap stores the current hash so
 * that automatic opening stops until the hash changes, then fades the panel in with DOTween.
 * HideRoadmap deactivates the panel, and language changes refresh every cell's text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DecisionPopup;
using DG.Tweening;
using Language;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UITools;
using Zenject;
using Object = UnityEngine.Object;
using Sequence = DG.Tweening.Sequence;

namespace Roadmap
{
    public class RoadmapController : MonoBehaviour
    {
        [SerializeField] private EventTriggerComponent menuButton;
        [SerializeField] private EventTriggerComponent okContainerButton;
        
        [SerializeField] private GameObject container;
        [SerializeField] private Blur blur;
        [SerializeField] private RoadmapFeature featurePrefab;
        [SerializeField] private Transform featureContainer;
        [SerializeField] private RoadmapConfig roadmapConfig;
        [SerializeField] private CanvasGroup panelCanvasGroup; 
        [SerializeField] private CanvasGroup contentCanvasGroup; 
        
        [Inject] private DecisionPopupController _decisionPopupController;
        public const string FeatureDefaultKey = "StaticTranslate.Roadmap.content.default";
        /// <summary>
        /// RoadmapConfig.UpdateFeatures uses this prefix to pick feature lines out of the
        /// translation file.
        /// </summary>
        public const string FeaturePrefix = "StaticTranslate.Roadmap.content.feature";
        private const string autoShowPrefsKey = "roadmap.showOnStart";
        
        private GridLayoutGroup gridLayoutGroup;
        private bool _showOnStart;
        private bool _showDelayed;
        private bool _isShown;
        private int _showOnStartHashValue;
        
        private List<RoadmapFeature> _features;
        private Sequence _showPanelSequence;

        void Awake()
        {
            gridLayoutGroup = featureContainer.GetComponent<GridLayoutGroup>();
            InitFeatures();
            _showOnStartHashValue = roadmapConfig.EvaluateHashCode();
            // A missing prefs key reads as 0, so on a first run the panel auto-shows unless the
            // hash itself is 0.
            if (PlayerPrefs.GetInt(autoShowPrefsKey, 0) != _showOnStartHashValue)
            {
                _showOnStart = true;
                // When PlayerPrefs has no BlockLocationPermission key, Start waits for the
                // decision popup instead of opening on a timer.
                _showDelayed = !PlayerPrefs.HasKey("BlockLocationPermission");
            }

            LEManager.OnLanguageChanged += OnLanguageChanged;
            // The panel starts closed whatever its state in the scene.
            HideRoadmap();
        }

        void Start()
        {
            menuButton.OnPointerClickAction += OnMenuButtonClick;
            okContainerButton.OnPointerClickAction += OnOkButtonClick;
            
            // The subscription is matched by the same condition in OnDisable.
            if (_showOnStart && _showDelayed)
            {
                _decisionPopupController.OnHide += OnDecisionPopupControllerHide;
                return;
            }
            
            if (_showOnStart)
            {
                ShowRoadmapDelayed();
            }
        }

        private void OnDisable()
        {
            if (_showOnStart && _showDelayed)
            {
                _decisionPopupController.OnHide -= OnDecisionPopupControllerHide;
            }
        }

        private void OnDecisionPopupControllerHide()
        {
            // The handler removes itself on the first popup hide of any kind, so if that popup is
            // not the location-permission one, no automatic opening happens this session.
            _decisionPopupController.OnHide -= OnDecisionPopupControllerHide;
            if (_decisionPopupController.CurrentContainerLabel == "Code.permissionToDownloadLocation_popup")
            {
                ShowRoadmapDelayed();
            }
        }
        
        private void OnLanguageChanged()
        {
            for (int i = 0; i < _features.Count; i++)
            {
                _features[i].UpdateText();
            }
        }

        private void InitFeatures()
        {
            // Done features are placed first; OrderByDescending is stable, so config order is kept
            // within the done and not-done groups.
            List<RoadmapConfig.FeatureData> features = new List<RoadmapConfig.FeatureData>(roadmapConfig.Features.OrderByDescending((f) => f.isDone));
            var featuresCount = roadmapConfig.Features.Count;
            
            _features = new List<RoadmapFeature>(featuresCount);
            if (roadmapConfig.AddDefaultFeatures)
            {
                // The cell count is MaxRowsToSpawn times the grid's constraint count. For example,
                // 10 rows × 3 gives 30 cells: the first featuresCount cells are revealed and the
                // rest show the default placeholder, and features beyond cell 30 are not shown.
                for (int i = 0; i < roadmapConfig.MaxRowsToSpawn * gridLayoutGroup.constraintCount; i++)
                {
                    var feature = Instantiate(featurePrefab, featureContainer);
                    _features.Add(feature);

                    if (featuresCount > 0 && i < featuresCount)
                    {
                        feature.SetRevealed(features[i]);

                        continue;
                    }
                    
                    feature.SetDefault();
                }
                
                return;
            }
            
            for (int i = 0; i < featuresCount; i++)
            {
                var feature = Instantiate(featurePrefab, featureContainer);
                _features.Add(feature);
                feature.SetRevealed(features[i]);
            }
        }

        private void ShowRoadmapDelayed()
        {
            // The 0.5 s wait lets the scene settle before the panel appears.
            StartCoroutine(ShowRoadmapWithDelay(0.5f));
        }
        
        private IEnumerator ShowRoadmapWithDelay(float delay)
        {
            yield return new WaitForSeconds(delay);
            ShowRoadmap();
        }

        private void ShowRoadmap()
        {
            // This guard stops repeated calls from restarting the fade while the panel is already
            // open.
            if (_isShown)
            {
                return;
            }
            
            _showOnStart = false;
            _showDelayed = false;
            // Saving the hash here means the next Awake finds a match and skips auto-show, whether
            // this opening came from the menu button or was automatic.
            PlayerPrefs.SetInt(autoShowPrefsKey, _showOnStartHashValue);
            container.SetActive(true);
            blur.gameObject.SetActive(true);
            blur.MakeBlur();
            panelCanvasGroup.alpha = 0;
            contentCanvasGroup.alpha = 0;
            // Killing the previous sequence keeps two tweens from fighting over the same alpha
            // values.
            _showPanelSequence?.Kill();
            _showPanelSequence = DOTween.Sequence();
            // Appended tweens run one after another: the panel fades in over 0.3 s, then the
            // content over 0.15 s, 0.45 s in total.
            _showPanelSequence.Append(panelCanvasGroup.DOFade(1, 0.3f));
            _showPanelSequence.Append(contentCanvasGroup.DOFade(1, 0.15f));
            _isShown = true;
        }

        private void HideRoadmap()
        {
            container.SetActive(false);
            blur.gameObject.SetActive(false);
            _isShown = false;
        }

        private void OnMenuButtonClick(PointerEventData obj)
        {
            ShowRoadmap();
        }

        private void OnOkButtonClick(PointerEventData obj)
        {
            HideRoadmap();
        }

        private void OnDestroy()
        {
            menuButton.OnPointerClickAction -= OnMenuButtonClick;
            okContainerButton.OnPointerClickAction -= OnOkButtonClick;
            _features.Clear();
        }
    }
}
