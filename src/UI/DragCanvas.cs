/*
 * Displays a drag preview that follows the mouse. SetUpDragCursor chooses the visual from the
 * DragData, either a copy of a source image or a soldier panel, and stores it as the selected
 * cursor. EnableDragImage and DisableDragImage then show or hide that cursor and turn the
 * per-frame move to the mouse in Update on or off. SetUpDragCursor has to run first, because both
 * toggles dereference the selected cursor.
 */
using Controllers.Dragging;
using UI.InfoPanels.SquadPanelScripts;
using UnityEngine;
using UnityEngine.UI;

namespace UI
{
    public class DragCanvas : MonoBehaviour
    {
        [SerializeField] private Image dragImage;
        [SerializeField] private SoldierPanel soldierPanel;
        
        /// <summary>
        /// Gates the mouse tracking in Update; only EnableDragImage and DisableDragImage change it.
        /// </summary>
        private bool _isActivated = false;

        /// <summary>
        /// Stays null until SetUpDragCursor finds an image or a member to show.
        /// </summary>
        private RectTransform _selectedDragCursor;
        
        public void SetUpDragCursor(DragData dragData)
        {
            // Both visuals are hidden first. If DragData has neither an image nor a member, both
            // stay hidden and the previously selected cursor is kept.
            dragImage.gameObject.SetActive(false);
            soldierPanel.gameObject.SetActive(false);
            
            // An image takes priority when the DragData carries both an image and a member.
            if (dragData.ImageToCopy != null)
            {
                dragImage.sprite = dragData.ImageToCopy.sprite;
                dragImage.rectTransform.sizeDelta = dragData.ImageToCopy.rectTransform.sizeDelta;
                _selectedDragCursor = dragImage.rectTransform;
                _selectedDragCursor.gameObject.SetActive(true);
            }
            else if(dragData.DraggedMember != null)
            {
                _selectedDragCursor = soldierPanel.RectTransform;
                _selectedDragCursor.gameObject.SetActive(true);
                
                soldierPanel.SetSoldierWithoutSubscribing(dragData.DraggedMember);
            }
        }
        
        public void EnableDragImage()
        {
            _isActivated = true;
            
            _selectedDragCursor.gameObject.SetActive(true);
        }

        public void DisableDragImage()
        {
            _isActivated = false;
            
            _selectedDragCursor.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_isActivated)
            {
                _selectedDragCursor.position = Input.mousePosition;
            }
        }
    }
}
