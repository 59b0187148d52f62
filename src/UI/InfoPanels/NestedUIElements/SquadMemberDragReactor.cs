/*
 * Shows the foreground image over the member panel while it is dragged and hides it again when the
 * drag ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels.NestedUIElements
{
    public class SquadMemberDragReactor : DragReactor
    {
        [SerializeField]
        private Image foregroundImage;
        public override void ReactOnDragStart()
        {
            foregroundImage.gameObject.SetActive(true);
        }

        public override void ReactOnDragEnd()
        {
            foregroundImage.gameObject.SetActive(false);
        }
    }
}
