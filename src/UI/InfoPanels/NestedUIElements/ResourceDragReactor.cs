/*
 * Tints the resource image gray while it is dragged and back to white, which leaves the sprite's
 * own colors, when the drag ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels.NestedUIElements
{
    public class ResourceDragReactor : DragReactor
    {
        [SerializeField]
        private Image resourceImage;

        public override void ReactOnDragStart()
        {
            resourceImage.color = Color.gray;
        }

        public override void ReactOnDragEnd()
        {
            resourceImage.color = Color.white;
        }
        
        
    }
}
