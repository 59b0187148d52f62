/*
 * Base for tooltips that follow the cursor. Show(id, anchor) hides any permanent tooltip, stores
 * the id and anchor, and picks the visible corner triangle and pivot. It then lets the subclass
 * fill its content through the protected Show, rebuilds the layout so the size is current,
 * positions the panel and activates it. Update then keeps the panel at the mouse, offset by a
 * fraction of the canvas reference resolution. Hide deactivates the panel and restores the
 * permanent tooltip.
 */
using Gameplay.Units.Characters;
using Language;
using ScriptableObjectScripts.UI;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Tooltips
{
    public abstract class TooltipUI : MonoBehaviour
    {
        [SerializeField]
        private RectTransform leftTopTriangle;
        [SerializeField]
        private RectTransform rightTopTriangle;
        [SerializeField]
        private RectTransform leftBottomTriangle;
        [SerializeField]
        private RectTransform rightBottomTriangle;

        /// <summary>
        /// Set on each Show; subclasses use it as the element key, e.g. for localization lookups.
        /// </summary>
        protected string UIElementID;
        private EToolTipCursorAnchor _tooltipAnchor;
        private RectTransform _rectTransform;
        /// <summary>
        /// Width and height are recorded after the forced layout rebuild in Show.
        /// </summary>
        private float _width;
        private float _height;
        private readonly string _showTooltipMsg;
        private readonly string _hideTooltipMsg;

        /// <summary>
        /// Log messages include the runtime type name and are built once per instance.
        /// </summary>
        protected TooltipUI()
        {
            Type type = GetType();
            _showTooltipMsg = $"Player Action - SHOW Tooltip: {type}";
            _hideTooltipMsg = $"Player Action - HIDE Tooltip: {type}";
        }

        public virtual void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        public virtual void Show(string uiElementID, EToolTipCursorAnchor tooltipAnchor = EToolTipCursorAnchor.None)
        {
            // The permanent tooltip is hidden while this one shows, and Hide reactivates it.
            if (TooltipManager.Instance.PermanentTooltip != null)
            {
                TooltipManager.Instance.PermanentTooltip.gameObject.SetActive(false);
            }

            UIElementID = uiElementID;
            _tooltipAnchor = tooltipAnchor;
            SetAnchors();

            // Content is filled before the forced rebuild so the measured rect reflects the new
            // text.
            Show(tooltipAnchor);

            LayoutRebuilder.ForceRebuildLayoutImmediate(_rectTransform);
            Rect rect = _rectTransform.rect;
            _width = rect.width;
            _height = rect.height;
            // Called directly so the panel is already at the cursor when it becomes active.
            Update();
            gameObject.SetActive(true);
            Debug.Log(_showTooltipMsg);
        }

        protected virtual void Show(EToolTipCursorAnchor tooltipAnchor) { }

        /// <summary>
        /// Deactivates the panel and reactivates the permanent tooltip; passing false skips the
        /// log, as the manager does for pool setup and HideAll.
        /// </summary>
        public virtual void Hide(bool canShowLog = true)
        {
            gameObject.SetActive(false);
            if (TooltipManager.Instance.PermanentTooltip != null)
            {
                TooltipManager.Instance.PermanentTooltip.gameObject.SetActive(true);
            }
            if (canShowLog)
            {
                Debug.Log(_hideTooltipMsg);
            }
        }

        public void SetTooltipAnchor(EToolTipCursorAnchor newTooltipAnchor)
        {
            _tooltipAnchor = newTooltipAnchor;
            SetAnchors();
        }

        /// <summary>
        /// Offsets scale with the canvas reference resolution. With a 1920x1080 reference,
        /// Right_Top moves 1920 * 0.003 = 5.76 left and 1080 * 0.003 = 3.24 down from the cursor,
        /// while Left_Top moves 15.36 right only.
        /// </summary>
        public virtual void Update()
        {
            //Draw position
            Vector3 position = Input.mousePosition;

            switch (_tooltipAnchor)
            {
                case EToolTipCursorAnchor.Left_Bottom:
                    position += new Vector3(TooltipManager.Instance.canvasScaler.referenceResolution.x * 0.003f, TooltipManager.Instance.canvasScaler.referenceResolution.y * 0.003f, 0);
                    break;
                case EToolTipCursorAnchor.Left_Top:
                    position += new Vector3(TooltipManager.Instance.canvasScaler.referenceResolution.x * 0.008f, 0, 0);
                    break;
                case EToolTipCursorAnchor.Right_Bottom:
                    position += new Vector3(-TooltipManager.Instance.canvasScaler.referenceResolution.x * 0.003f, TooltipManager.Instance.canvasScaler.referenceResolution.y * 0.003f, 0);
                    break;
                case EToolTipCursorAnchor.Right_Top:
                    position += new Vector3(-TooltipManager.Instance.canvasScaler.referenceResolution.x * 0.003f, -TooltipManager.Instance.canvasScaler.referenceResolution.y * 0.003f, 0);
                    break;
                default:
                    position += new Vector3(TooltipManager.Instance.canvasScaler.referenceResolution.x * 0.003f, TooltipManager.Instance.canvasScaler.referenceResolution.y * 0.003f, 0);
                    break;
            }
            gameObject.transform.position = position;
        }

        /// <summary>
        /// Exactly one corner triangle is active, and None uses the left-bottom one. Anchors and
        /// pivot are set to the matching corner, so the panel extends away from the cursor from
        /// that corner.
        /// </summary>
        private void SetAnchors()
        {
            leftTopTriangle.gameObject.SetActive(_tooltipAnchor == EToolTipCursorAnchor.Left_Top);
            rightTopTriangle.gameObject.SetActive(_tooltipAnchor == EToolTipCursorAnchor.Right_Top);
            leftBottomTriangle.gameObject.SetActive(_tooltipAnchor == EToolTipCursorAnchor.Left_Bottom || _tooltipAnchor == EToolTipCursorAnchor.None);
            rightBottomTriangle.gameObject.SetActive(_tooltipAnchor == EToolTipCursorAnchor.Right_Bottom);

            switch (_tooltipAnchor)
            {
                case EToolTipCursorAnchor.Left_Bottom:
                    _rectTransform.anchorMin = Vector2.zero;
                    _rectTransform.anchorMax = Vector2.zero;
                    _rectTransform.pivot = Vector2.zero;
                    break;
                case EToolTipCursorAnchor.Left_Top:
                    _rectTransform.anchorMin = new Vector2(0, 1);
                    _rectTransform.anchorMax = new Vector2(0, 1);
                    _rectTransform.pivot = new Vector2(0, 1);
                    break;
                case EToolTipCursorAnchor.Right_Bottom:
                    _rectTransform.anchorMin = new Vector2(1, 0);
                    _rectTransform.anchorMax = new Vector2(1, 0);
                    _rectTransform.pivot = new Vector2(1, 0);
                    break;
                case EToolTipCursorAnchor.Right_Top:
                    _rectTransform.anchorMin = new Vector2(1, 1);
                    _rectTransform.anchorMax = new Vector2(1, 1);
                    _rectTransform.pivot = new Vector2(1, 1);
                    break;
                default:
                    _rectTransform.anchorMin = Vector2.zero;
                    _rectTransform.anchorMax = Vector2.zero;
                    _rectTransform.pivot = Vector2.zero;
                    break;
            }
        }
    }
}
