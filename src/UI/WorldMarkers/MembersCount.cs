/*
 * Lays out member indicators in a grid under this transform, creating them on demand and marking
 * the first N as active. Indicators are only added by InstantiateMissingIndicators and only
 * trimmed from the end, so list order matches grid position.
 */
using System.Collections.Generic;
using UnityEngine;

namespace UI.WorldMarkers
{
    public class MembersCount : MonoBehaviour
    {
        [SerializeField] private MemberIndicator _memberIndicatorPrefab;

        /// <summary>
        /// Min(1) keeps the inspector value from reaching zero, which the row division in
        /// InstantiateMissingIndicators needs.
        /// </summary>
        [Min(1)]
        [SerializeField] private int _maxInRow;

        [SerializeField] private Vector2 _spacing;
        [SerializeField] private Color _color;

        private readonly List<MemberIndicator> _memberIndicators = new List<MemberIndicator>();

        public void SetActiveCount(int count)
        {
            InstantiateMissingIndicators(count);
            
            for (int i = 0; i < count; i++)
            {
                _memberIndicators[i].SetActiveColor();
            }
            
            for (int i = count; i < _memberIndicators.Count; i++)
            {
                _memberIndicators[i].SetInactiveColor();
            }
        }

        public void SetIndicatorsNumber(int number)
        {
            InstantiateMissingIndicators(number);

            // Trims from the end down to number indicators, destroying each one; with 7 indicators
            // and number 4, indices 6, 5 and 4 are removed.
            for (int i = _memberIndicators.Count-1; i > number-1; i--)
            {
                MemberIndicator memberIndicator = _memberIndicators[i];
                _memberIndicators.RemoveAt(i);
                Object.Destroy(memberIndicator.gameObject);
            }
        }

        public void Clear()
        {
            for (int i = _memberIndicators.Count-1; i >= 0; i--)
            {
                // Object.Destroy is not allowed in edit mode, so a clear in edit mode uses
                // DestroyImmediate instead.
                if (Application.isPlaying)
                {
                    Object.Destroy(_memberIndicators[i].gameObject);
                }
                else
                {
                    Object.DestroyImmediate(_memberIndicators[i].gameObject);
                }

                _memberIndicators.RemoveAt(i);
            }
        }

        private void InstantiateMissingIndicators(int indicatorsNumber)
        {
            for (int i = _memberIndicators.Count; i < indicatorsNumber; i++)
            {
                MemberIndicator memberIndicator = Object.Instantiate(_memberIndicatorPrefab, transform);
                memberIndicator.SetColor(_color);
                
                int row = _memberIndicators.Count / _maxInRow;
                // Row and column come from the new indicator's index: with _maxInRow 3, index 4 is
                // row 1, column 1, placed at (_spacing.x, _spacing.y).
                int column = _memberIndicators.Count - row * _maxInRow;

                _memberIndicators.Add(memberIndicator);

                float x = column * _spacing.x;
                float y = row * _spacing.y;
                memberIndicator.transform.localPosition = new Vector3(x, y, 0);
            }
        }

        public void SetColor(Color color)
        {
            // Stored so that indicators created later get the same colour.
            _color = color;

            foreach (var memberIndicator in _memberIndicators)
            {
                memberIndicator.SetColor(_color);
            }
        }
    }
}
