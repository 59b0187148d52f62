/*
 * Area-work tooltip that switches between an instruction text and a live estimate of collected
 * resources with a worker count. InitTooltip resets it to the instruction view. UpdateData then
 * decides, on each call, which of the two is visible. Show and Hide register and clear this
 * instance as the manager's PermanentTooltip.
 */
using GameInput;
using CustomCanvas.CanvasDescription;
using Data.Resorces;
using Language;
using System.Collections.Generic;
using TMPro;
using UI.Tooltips;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace UI.ToolTipUIType
{
    public class AreaWorkTooltip : TooltipUI
    {
        [FormerlySerializedAs("resorcesToCollect")] 
        [SerializeField]
        private ResourcesGroup resourcesGroup;
        [SerializeField]
        private GameObject workersCounter;
        [SerializeField]
        private TextMeshProUGUI workersCounterLabel;
        [SerializeField]
        private TextMeshProUGUI areaWorkInfoLabel;
        [SerializeField]
        private Image areaWorkIcon;

        private const string areaWorkInfoTranslationKey = "Code.areawork_tooltip_description";
        private string _areaWorkInfoText;

        public override void Awake()
        {
            base.Awake();

            _areaWorkInfoText = LEManager.Get(areaWorkInfoTranslationKey);
            // Set here as well as in InitTooltip, so the instruction reads correctly even before
            // the first InitTooltip call.
            areaWorkInfoLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_areaWorkInfoText);
        }

        /// <summary>
        /// Resets the resource rows and registers as the permanent tooltip; it sets no text.
        /// </summary>
        protected void Show(EToolTipCursorAnchor tooltipAnchor)
        {
            resourcesGroup.ReturnToDefault();
            Tooltips.TooltipManager.Instance.PermanentTooltip = this;
        }

        public void InitTooltip(Sprite tooltipSprite)
        {
            areaWorkIcon.sprite = tooltipSprite;

            areaWorkInfoLabel.gameObject.SetActive(true);

            workersCounter.SetActive(false);
            resourcesGroup.gameObject.SetActive(false);

            areaWorkInfoLabel.text = ControlsDescriptionReplacer.CheckAndReplaceControlsDescription(_areaWorkInfoText);
        }

        /// <summary>
        /// Any workersNum above zero shows the counter and hides the instruction; zero or below
        /// does the opposite. So 0 shows the instruction, and 3 shows a counter reading 3.
        /// </summary>
        public void UpdateData(IEnumerable<KeyValuePair<ResourceData, float>> resources, int workersNum)
        {
            workersCounter.SetActive(workersNum > 0);
            areaWorkInfoLabel.gameObject.SetActive(workersNum <= 0);
            resourcesGroup.SetData(TypeResourcesShow.EstimatedQuantity, resources);
            workersCounterLabel.text = NumbersContainer.GetNumberAsString(workersNum);
        }

        /// <summary>
        /// Also hides the worker counter, so the next display starts without it.
        /// </summary>
        public override void Hide(bool canShowLog = true)
        {
            gameObject.SetActive(false);
            workersCounter.SetActive(false);
            Tooltips.TooltipManager.Instance.PermanentTooltip = null;
        }
    }
}
