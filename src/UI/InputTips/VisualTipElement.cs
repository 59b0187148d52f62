/*
 * A pooled tip icon that shows exactly one of three child visuals: a single key, a mouse, or two
 * keys joined by 'or'. Each setup method first hides and resets all three through ClearElement,
 * turns one on and configures it. It then copies that child's width into the element's own rect,
 * which the directive row reads for positioning. Construct passes the serialized colors down to
 * all three children on injection.
 */
using ScriptableObjectScripts.InputTips;
using UnityEngine;
using Zenject;

namespace UI.InputTips
{
    public class VisualTipElement : MonoBehaviour, IPoolable
    {
        [SerializeField] private Color regularColor;
        [SerializeField] private Color highlightedColor;
        [SerializeField] private VisualTipMouse mouse;
        [SerializeField] private VisualTipButton button;
        [SerializeField] private VisualTipTwoButtonsOr twoButtonsOr;
        [SerializeField] private RectTransform visualElementRect;
        [SerializeField] private RectTransform mouseRect;
        [SerializeField] private RectTransform buttonRect;
        [SerializeField] private RectTransform twoButtonsRect;
        private InputTipElementType _inputTipElementType;

        public RectTransform RectTransform => visualElementRect;
        /// <summary>
        /// True only after SetTwoKeysOr rejected its input; every other setup resets it to false.
        /// </summary>
        public bool IsEmpty { get; private set; }
        public void OnSpawned() { }
        public void OnDespawned() { }
        
        [Inject]
        public void Construct()
        {
            mouse.Construct(regularColor, highlightedColor);
            button.Construct(regularColor, highlightedColor);
            twoButtonsOr.Construct(regularColor, highlightedColor);
        }

        public class Pool : MonoPoolableMemoryPool<VisualTipElement>{ }

        /// <summary>
        /// Does the same as SetKey; the directive row uses this one for constant keys.
        /// </summary>
        public void SetupElement(KeyCode keyCode)
        {
            ClearElement();
            button.gameObject.SetActive(true);
            button.SetKey(keyCode);
            ResizeToKey();
        }

        /// <summary>
        /// Shows the mouse with no button highlighted, only the overlays the flags ask for:
        /// place-many, select-area, and the three rotate arrows together.
        /// </summary>
        public void SetupElementAsAdditionalMouse(AggregatedRewiredInfo aggregatedRewiredInfo)
        {
            ClearElement();
            mouse.gameObject.SetActive(true);
                
            mouse.MouseWidthSetter.SetRegularMouseWidth();

            if (aggregatedRewiredInfo.ShouldShowPlaceMany)
            {
                mouse.SetPlaceMany();
                mouse.MouseWidthSetter.SetPlaceManyWidth();
            }

            if (aggregatedRewiredInfo.ShouldShowSelectArea)
            {
                mouse.SetSelectArea();
                mouse.MouseWidthSetter.SetSelectAreaWidth();
            }

            if (aggregatedRewiredInfo.ShouldShowRotateMouse)
            {
                mouse.SetTopArrow();
                mouse.SetLeftArrow();
                mouse.SetRightArrow();
                mouse.MouseWidthSetter.SetArrowsWidth();
            }

            ResizeToMouse();
        }
        
        /// <summary>
        /// Highlights the left button for Mouse0, the right button for Mouse1 and the wheel for
        /// Mouse3; any other code highlights none. Overlays follow the same flags as in
        /// SetupElementAsAdditionalMouse.
        /// </summary>
        public void SetMouse(AggregatedRewiredInfo aggregatedRewiredInfo)
        {
            ClearElement();
            mouse.gameObject.SetActive(true);
            mouse.MouseWidthSetter.SetRegularMouseWidth();
            
            if (aggregatedRewiredInfo.MouseCode == KeyCode.Mouse0)
            {
                mouse.SelectLeftMouseButton();
            }

            if (aggregatedRewiredInfo.MouseCode == KeyCode.Mouse1)
            {
                mouse.SelectRightMouseButton();
            }

            if (aggregatedRewiredInfo.MouseCode == KeyCode.Mouse3)
            {
                mouse.SelectMouseWheel();
            }

            if (aggregatedRewiredInfo.ShouldShowPlaceMany)
            {
                mouse.SetPlaceMany();
                mouse.MouseWidthSetter.SetPlaceManyWidth();
            }

            if (aggregatedRewiredInfo.ShouldShowSelectArea)
            {
                mouse.SetSelectArea();
                mouse.MouseWidthSetter.SetSelectAreaWidth();
            }

            if (aggregatedRewiredInfo.ShouldShowRotateMouse)
            {
                mouse.SetTopArrow();
                mouse.SetLeftArrow();
                mouse.SetRightArrow();
                mouse.MouseWidthSetter.SetArrowsWidth();
            }

            ResizeToMouse();
        }
        
        /// <summary>
        /// Needs exactly two key combinations, whose keys are passed in order to the pair. Any
        /// other count leaves the element blank with zero width and IsEmpty set.
        /// </summary>
        public void SetTwoKeysOr(AggregatedRewiredInfo aggregatedRewiredInfo)
        {
            if (CanSetTwoKeys(aggregatedRewiredInfo))
            {
                ClearElement();
                twoButtonsOr.gameObject.SetActive(true);
                twoButtonsOr.SetKeys(aggregatedRewiredInfo.KeyCombinationInfos[0].Key, aggregatedRewiredInfo.KeyCombinationInfos[1].Key);
                ResizeToTwoKeys();
            }
            else
            {
                MarkAsEmpty();
            }
        }
        
        public void SetKey(KeyCode keyCode) 
        {
            ClearElement();
            button.gameObject.SetActive(true);
            button.SetKey(keyCode);
            ResizeToKey();
        }

        private bool CanSetTwoKeys(AggregatedRewiredInfo aggregatedRewiredInfo)
        {
            return aggregatedRewiredInfo.KeyCombinationInfos.Length == 2;
        }
        
        /// <summary>
        /// Restores the mouse's default colors and hides its overlays, so a reused pooled element
        /// keeps nothing from its last setup.
        /// </summary>
        private void ClearElement()
        {
            mouse.Clear();
            mouse.gameObject.SetActive(false);
            button.gameObject.SetActive(false);
            twoButtonsOr.gameObject.SetActive(false);
            IsEmpty = false;
        }

        private void MarkAsEmpty()
        {
            ClearElement();
            SetZeroSize();
            IsEmpty = true;
        }
        
        /// <summary>
        /// Only the width changes and the element keeps its height; the child's sizeDelta is read
        /// as it stands after setup.
        /// </summary>
        private void ResizeToMouse()
        {
            Vector2 size = visualElementRect.sizeDelta;
            size.x = mouseRect.sizeDelta.x;
            visualElementRect.sizeDelta = size;
        }

        private void ResizeToKey()
        {
            Vector2 size = visualElementRect.sizeDelta;
            size.x = buttonRect.sizeDelta.x;
            visualElementRect.sizeDelta = size;
        }

        private void ResizeToTwoKeys()
        {
            Vector2 size = visualElementRect.sizeDelta;
            size.x = twoButtonsRect.sizeDelta.x;
            visualElementRect.sizeDelta = size;
        }
        
        /// <summary>
        /// Zero width lets an empty element take no space in the row.
        /// </summary>
        private void SetZeroSize()
        {
            Vector2 size = visualElementRect.sizeDelta;
            size.x = 0;
            visualElementRect.sizeDelta = size;
        }
    }
}
