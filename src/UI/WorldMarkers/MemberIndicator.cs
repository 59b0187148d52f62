/*
 * Colors a member indicator sprite and toggles it between full and faded. `SetColor` stores the
 * color that both toggles are based on.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace UI.WorldMarkers
{
    public class MemberIndicator : MonoBehaviour
    {
        /// <summary>
        /// `FormerlySerializedAs` keeps values that were saved under the field name `full`.
        /// </summary>
        [FormerlySerializedAs("full")]
        [SerializeField] private SpriteRenderer _full;

        private Color _color;

        public void SetColor(Color color)
        {
            _color = color;
            _full.color = color;
        }

        public void SetActiveColor()
        {
            _full.color = _color;
        }

        public void SetInactiveColor()
        {
            // Keeps the stored RGB and fixes alpha at 0.3. `SetActiveColor` restores the stored
            // alpha.
            _full.color = new Color(_color.r, _color.g, _color.b, 0.3f);
        }
    }
}
