/*
 * Places a popup RectTransform at one of four scene anchor points. For each layout it sets a pivot
 * first, so the popup's center, left edge or right edge lines up with the chosen point.
 */
using System;
using UnityEngine;

namespace DecisionPopup
{
    public class DecisionPopupLayoutSetter : MonoBehaviour
    {
        [SerializeField] private RectTransform rectTransform;
        [SerializeField] private Transform upperCenterPoint;
        [SerializeField] private Transform upperCenterRightPoint;
        [SerializeField] private Transform centerPoint;
        [SerializeField] private Transform leftPoint;
        
        /// <summary>
        /// A pivot of (0.5, 0.5) centers the popup on the point, (0, 0.5) puts its left edge there,
        /// and (1, 0.5) puts its right edge there.
        /// </summary>
        private Vector2 _centerPivot = new(0.5f, 0.5f);
        private Vector2 _leftPivot = new(0f, 0.5f);
        private Vector2 _rightPivot = new(1, 0.5f);

        public void SetLayout(DecisionPopupLayout layout)
        {
            switch (layout)
            {
                case DecisionPopupLayout.UpperCenter:
                    rectTransform.pivot = _centerPivot;
                    rectTransform.position = upperCenterPoint.position;
                    break;
                case DecisionPopupLayout.UpperCenterRight:
                    // The right pivot makes the popup extend leftward from the anchor.
                    rectTransform.pivot = _rightPivot;
                    rectTransform.position = upperCenterRightPoint.position;
                    break;
                case DecisionPopupLayout.Center:
                    rectTransform.pivot = _centerPivot;
                    rectTransform.position = centerPoint.position;
                    break;
                case DecisionPopupLayout.Left:
                    // The left pivot makes the popup extend rightward from the anchor.
                    rectTransform.pivot = _leftPivot;
                    rectTransform.position = leftPoint.position;
                    break;

                default:
                    // Any layout value not listed above throws.
                    throw new ArgumentOutOfRangeException(nameof(layout), layout, null);
            }
        }
    }
}
