/*
 * Displays one node of a research tree and holds the child nodes placed under its children
 * container. Initialize must run first: it loads the research config, wires pointer events and
 * hides the node. AssignResearch then binds a Research whose state and progress events restyle the
 * icon, label, outline, progress bar, lock icon and background. HideAll unbinds a whole subtree. A
 * displayed flag keeps the selection outline from being overwritten by state changes or pointer
 * exit, and during layout events each node with a parent redraws an elbow line up to that parent.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using JutsuGamesConfig.Runtime;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

namespace Gameplay.Research.UI
{
    public class ResearchView : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI iconText;
        [SerializeField] private Image progressBarImage;
        [SerializeField] private Material unlockedIconMaterial;
        [SerializeField] private Image outlineImage;
        [SerializeField] private RectTransform thisRectTransform;
        [SerializeField] private RectTransform childrensParent;
        [SerializeField] private UILineDrawer lineDrawer;
        [SerializeField] private EventTriggerComponent eventTriggerComponent;
        [SerializeField] private GameObject lockedIcon;
        [SerializeField] private Image backgroundImage;

        private Research _research;
        private ResearchConfig _researchConfig;
        private Transform _parentTransform;
        /// <summary>
        /// Child nodes, filled by AddChildResearchView and walked by RefreshTree, HideAll and
        /// SearchForResearchView.
        /// </summary>
        private List<ResearchView> _childrenResearchViews;
        private Color _lineColor;
        /// <summary>
        /// When true, the node is shown as selected: its outline survives state restyling and
        /// pointer exit.
        /// </summary>
        private bool _isDisplayed;

        public void Initialize(float childrenSpaceWidth, Transform parentTransform)
        {
            // The config is loaded first because MarkLocked reads its colors.
            _researchConfig = Configs.GetConfig<ResearchConfig>();

            lineDrawer.color = _researchConfig.treeLineColor;
            lineDrawer.width = _researchConfig.treeLineWidth;
            childrensParent.localPosition = new Vector3(0, -_researchConfig.treeLevelDistance, 0);
            MarkLocked();

            _childrenResearchViews = new List<ResearchView>();
            childrensParent.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, childrenSpaceWidth);
            _parentTransform = parentTransform;

            eventTriggerComponent.OnPointerClickAction += OnResearchClicked;
            eventTriggerComponent.OnPointerEnterAction += OnResearchHovered;
            eventTriggerComponent.OnPointerExitAction += OnResearchUnhovered;

            gameObject.SetActive(false);
            _isDisplayed = false;
        }

        public void AssignResearch(Research research)
        {
            _isDisplayed = false;
            _research = research;
            // These handlers are removed only in HideAll, which also clears the research.
            _research.OnResearchStateChanged += SetResearchState;
            _research.OnResearchUpdated += SetResearchProgress;
            var researchData = research.GetResearchData();
            SetResearchData(researchData.IconSprite, researchData.GetName());
            // The current state is applied right away, so the node is styled without waiting for a
            // change event.
            SetResearchState(research.ResearchState);
        }

        private void OnDestroy()
        {
            eventTriggerComponent.OnPointerClickAction -= OnResearchClicked;
            eventTriggerComponent.OnPointerEnterAction -= OnResearchHovered;
            eventTriggerComponent.OnPointerExitAction -= OnResearchUnhovered;
        }

        public ResearchView GetChildResearchViewAt(int childIndex)
        {
            return _childrenResearchViews[childIndex];
        }

        public void RefreshTree()
        {
            // Each node rebuilds its own layout before its children's, working top-down through
            // the tree.
            LayoutRebuilder.ForceRebuildLayoutImmediate(thisRectTransform);
            foreach (var researchView in _childrenResearchViews)
            {
                researchView.RefreshTree();
            }
        }

        public void HideAll()
        {
            // Children are hidden before this node. Clearing the research here makes
            // SearchForResearchView skip this node and its subtree.
            foreach (var researchView in _childrenResearchViews)
            {
                researchView.HideAll();
            }

            gameObject.SetActive(false);
            if (_research != null)
            {
                _research.OnResearchStateChanged -= SetResearchState;
                _research.OnResearchUpdated -= SetResearchProgress;
                _research = null;
            }
        }

        private void SetResearchData(Sprite newIcon, string newName)
        {
            iconImage.sprite = newIcon;
            iconText.text = newName;
        }

        private void SetResearchProgress(float currentProgress, float maxProgress)
        {
            // For example, 30 of 120 gives a fill of 0.25.
            float progress = currentProgress / maxProgress;
            progressBarImage.fillAmount = progress;
        }

        private void SetResearchState(ResearchStates newState)
        {
            // Unknown states fall back to the locked look.
            switch (newState)
            {
                case ResearchStates.completed:
                    MarkCompleted();
                    break;
                case ResearchStates.locked:
                    MarkLocked();
                    break;
                case ResearchStates.unlocked:
                    MarkUnlocked();
                    break;
                case ResearchStates.being_researched:
                    MarkBeingResearched();
                    break;
                case ResearchStates.unavailable:
                    MarkUnavailable();
                    break;
                default:
                    MarkLocked();
                    break;
            }
        }

        private void MarkUnlocked()
        {
            // While displayed, the icon color, material and outline are left as they are, so the
            // selection outline stays.
            if (!_isDisplayed)
            {
                iconImage.color = _researchConfig.unlockedColor;
                iconImage.material = unlockedIconMaterial;
                outlineImage.gameObject.SetActive(false);
            }

            progressBarImage.gameObject.SetActive(true);
            iconText.color = _researchConfig.unlockedColor;
            SetResearchProgress(_research.CurrentResearchTime, _research.GetResearchData().TotalResearchTime);
            lockedIcon.SetActive(false);
            backgroundImage.color = _researchConfig.defaultResearchBackgroundColor;
        }

        private void MarkCompleted()
        {
            if (!_isDisplayed)
            {
                iconImage.color = _researchConfig.completedColor;
                outlineImage.gameObject.SetActive(true);
                outlineImage.color = _researchConfig.completedColor;
            }

            // A completed node hides its progress bar and resets its fill to zero.
            progressBarImage.gameObject.SetActive(false);
            iconText.color = _researchConfig.completedColor;
            progressBarImage.fillAmount = 0;
            lockedIcon.SetActive(false);
            backgroundImage.color = _researchConfig.defaultResearchBackgroundColor;
        }

        /// <summary>
        /// Locked and unavailable look alike, except that locked shows the lock icon and
        /// unavailable uses its own background color.
        /// </summary>
        private void MarkLocked()
        {
            progressBarImage.gameObject.SetActive(true);
            iconImage.color = _researchConfig.lockedColor;
            iconImage.material = null;
            outlineImage.gameObject.SetActive(false);
            iconText.color = _researchConfig.lockedColor;
            progressBarImage.fillAmount = 0;
            lockedIcon.SetActive(true);
            backgroundImage.color = _researchConfig.defaultResearchBackgroundColor;
        }

        private void MarkUnavailable()
        {
            progressBarImage.gameObject.SetActive(true);
            iconImage.color = _researchConfig.lockedColor;
            iconImage.material = null;
            outlineImage.gameObject.SetActive(false);
            iconText.color = _researchConfig.lockedColor;
            progressBarImage.fillAmount = 0;
            lockedIcon.SetActive(false);
            backgroundImage.color = _researchConfig.unavailableResearchBackgroundColor;
        }

        private void MarkBeingResearched()
        {
            // Only the outline is kept while displayed; the icon still takes the being-researched
            // color.
            if (!_isDisplayed)
            {
                outlineImage.gameObject.SetActive(true);
                outlineImage.color = _researchConfig.beingResearchedColor;
            }

            iconImage.color = _researchConfig.beingResearchedColor;
            progressBarImage.gameObject.SetActive(true);
            iconText.color = _researchConfig.beingResearchedColor;
            SetResearchProgress(_research.CurrentResearchTime, _research.GetResearchData().TotalResearchTime);
            lockedIcon.SetActive(false);
            backgroundImage.color = _researchConfig.defaultResearchBackgroundColor;
        }

        /// <summary>
        /// Stores the color for the next layout pass and clears the old line. A node with no parent
        /// transform draws no line.
        /// </summary>
        public void PrepareLine(Color newColor)
        {
            _lineColor = newColor;
            if (_parentTransform != null)
            {
                lineDrawer.positions.Clear();
                lineDrawer.SetVerticesDirty();
            }
        }

        public Vector3 GetPosition()
        {
            return thisRectTransform.position;
        }

        public Transform GetChildrenParentTransform()
        {
            return childrensParent.transform;
        }

        public void AddChildResearchView(ResearchView newResearchView)
        {
            _childrenResearchViews.Add(newResearchView);
        }

        /// <summary>
        /// We do not know if search tree is properly initialized
        /// </summary>
        /// <param name="researchId">Id of ResearchView we search for</param>
        /// <returns>Null or reference to search ResearchView</returns>
        public ResearchView SearchForResearchView(ResearchID researchId)
        {
            // A node without research ends the search for its whole subtree.
            if (_research == null)
            {
                return null;
            }

            if (_research.GetID() == researchId)
            {
                return this;
            }

            ResearchView foundResearchView = null;

            // Depth-first: each child's subtree is searched fully before the next child, and the
            // first match is returned.
            for (int i = 0; i < _childrenResearchViews.Count; i++)
            {
                foundResearchView = _childrenResearchViews[i].SearchForResearchView(researchId);
                if (foundResearchView != null)
                {
                    return foundResearchView;
                }
            }

            return null;
        }

        public void MarkDisplayed(bool isDisplayed)
        {
            // Order matters here. The flag is set only after the hover outline is shown, and it is
            // cleared before unhover, so the state look is restored rather than skipped.
            if (isDisplayed)
            {
                OnResearchHovered(null);
                _isDisplayed = true;
            }
            else
            {
                _isDisplayed = false;
                OnResearchUnhovered(null);
            }
        }

        private void OnGUI()
        {
            // OnGUI runs for several events per frame; rebuilding only on layout avoids redoing
            // the line for each of them.
            if (Event.current.type != EventType.Layout)
            {
                return;
            }

            if (_parentTransform != null)
            {
                lineDrawer.positions.Clear();
                lineDrawer.positions.Add(Vector3.zero);
                // lastPoint undoes this node's local offset and the container's downward shift,
                // reaching the parent node. With localPosition (100, 0) and a level distance of
                // 80, lastPoint is (-100, 80), giving points (0,0), (0,40), (-100,40), (-100,80):
                // up halfway, across, then up to the parent.
                Vector3 lastPoint =
                    -transform.localPosition + new Vector3(0, _researchConfig.treeLevelDistance, 0);
                lineDrawer.positions.Add(new Vector3(0, lastPoint.y / 2, 0));
                lineDrawer.positions.Add(new Vector3(lastPoint.x, lastPoint.y / 2, 0));
                lineDrawer.positions.Add(new Vector3(lastPoint.x, lastPoint.y, 0));
                lineDrawer.color = _lineColor;
                lineDrawer.SetVerticesDirty();
            }
        }

        private void OnResearchClicked(PointerEventData eventData)
        {
            // Needs an assigned research; the click is handled by it.
            _research.HandleClick();
        }

        private void OnResearchHovered(PointerEventData eventData)
        {
            // Hover always shows a white outline, whatever the state.
            outlineImage.gameObject.SetActive(true);
            outlineImage.color = Color.white;
        }

        private void OnResearchUnhovered(PointerEventData eventData)
        {
            if (_isDisplayed)
            {
                return;
            }

            // Restores the look for the current state. Unlike SetResearchState, there is no
            // fallback for other states.
            switch (_research.ResearchState)
            {
                case ResearchStates.locked:
                    MarkLocked();
                    break;
                case ResearchStates.unlocked:
                    MarkUnlocked();
                    break;
                case ResearchStates.being_researched:
                    MarkBeingResearched();
                    break;
                case ResearchStates.unavailable:
                    MarkUnavailable();
                    break;
                case ResearchStates.completed:
                    MarkCompleted();
                    break;
            }
        }

        /// <summary>
        /// Zenject factory for creating tree nodes.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<ResearchView>
        {
        }
    }
}
