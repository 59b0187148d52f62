/*
 * Shows one research category tab inside a ResearchPanel. The tab stays hidden until its
 * ResearchType is unlocked and appears when the type raises OnUnlocked. Clicking an unlocked tab
 * clears the highlight on all tabs through the parent panel, passes the click to the ResearchType,
 * and then highlights this tab. Hover effects apply only while the tab is not highlighted, and a
 * separate marker shows while its type is being researched. AssignResearchType must run first,
 * since it sets the type and attaches the handlers that OnDestroy detaches.
 */
using JetBrains.Annotations;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;
using Zenject;

namespace Gameplay.Research.UI
{
    public class ResearchTypeView : MonoBehaviour
    {
        [SerializeField] private Image iconImage;
        [SerializeField] private TextMeshProUGUI iconText;
        [SerializeField] private EventTriggerComponent eventTrigger;

        [SerializeField] private GameObject backgroundMouseOver;
        [SerializeField] private GameObject iconMouseOver;
        [SerializeField] private GameObject iconActive;
        [SerializeField] private GameObject iconResearched;

        private ResearchPanel _parentPanel;

        private ResearchType _researchType;
        /// <summary>
        /// Type ID copied from the type data in AssignResearchType; the panel finds tabs by it.
        /// </summary>
        public ResearchTypeID ResearchType { get; private set; }

        /// <summary>
        /// True while highlighted; it blocks the hover handlers so they don't overwrite the
        /// selected look.
        /// </summary>
        private bool _isActive;
        private bool _isResearched;

        private void OnDestroy()
        {
            eventTrigger.OnPointerClickAction -= ClickResponse;
            eventTrigger.OnPointerEnterAction -= HoverResponse;
            eventTrigger.OnPointerExitAction -= UnhoverReponse;
            _researchType.OnUnlocked -= Unlock;
        }

        public void SetBeingResearched(bool isResearched)
        {
            iconResearched.SetActive(isResearched);
            _isResearched = isResearched;
        }

        public void AssignResearchType(ResearchPanel parentPanel, ResearchType researchType)
        {
            _parentPanel = parentPanel;
            _researchType = researchType;

            ResearchTypeData researchTypeData = _researchType.GetResearchTypeData();
            
            iconImage.sprite = researchTypeData.ResearchTypeIcon;
            iconText.text = researchTypeData.GetName();
            ResearchType = researchTypeData.ResearchType;

            Unhighlight();

            eventTrigger.OnPointerClickAction += ClickResponse;
            eventTrigger.OnPointerEnterAction += HoverResponse;
            eventTrigger.OnPointerExitAction += UnhoverReponse;
            iconActive.SetActive(false);
            iconMouseOver.SetActive(false);
            backgroundMouseOver.SetActive(false);
            iconResearched.SetActive(false);

            _isActive = false;
            _isResearched = false;

            // Locked types start hidden, and Unlock reveals the tab when the type raises
            // OnUnlocked.
            gameObject.SetActive(researchType.IsUnlocked);
            researchType.OnUnlocked += Unlock;
        }

        public void Highlight()
        {
            iconActive.SetActive(true);
            backgroundMouseOver.SetActive(true);
            _isActive = true;
        }

        public void Unhighlight()
        {
            iconActive.SetActive(false);
            backgroundMouseOver.SetActive(false);
            iconMouseOver.SetActive(false);
            _isActive = false;
        }

        private void Unlock()
        {
                gameObject.SetActive(true);
        }

        private void ClickResponse(PointerEventData clickData)
        {
            // Clicks are ignored until the type is unlocked.
            if (!_researchType.IsUnlocked) return;

            _parentPanel.UnhighlightResearchTypes();
            _researchType.HandleClick();

            Highlight();
        }

        private void HoverResponse(PointerEventData hoverData)
        {
            if (_isActive)
                return;

            backgroundMouseOver.SetActive(true);
            iconMouseOver.SetActive(true);
        }

        private void UnhoverReponse(PointerEventData unhoverData)
        {
            if (_isActive)
                return;

            backgroundMouseOver.SetActive(false);
            iconMouseOver.SetActive(false);
        }

        /// <summary>
        /// Zenject factory that ResearchPanel.CreateResearchTypeView uses to create tabs.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<ResearchTypeView> { }
    }
}
