/*
 * Forwards pointer clicks on the dialogue cloud to the transmission canvas, and first switches
 * back to the default cursor when that option is set.
 */
using GameInput;
using UnityEngine;
using UnityEngine.EventSystems;

namespace TransmissionSystem.UI
{
    public class TransmissionCanvasDialogueCloudUIEventsController : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] private TransmissionCanvas _transmissionCanvas;
        [SerializeField] private bool _setDefaultCursor;

        public void OnPointerClick(PointerEventData eventData)
        {
            if (_setDefaultCursor)
            {
                CursorsManager.SelectDefaultCursor();
            }

            _transmissionCanvas.OnDialogCloudClicked();
        }
    }
}
