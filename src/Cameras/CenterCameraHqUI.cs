/*
 * Centers the camera on the main headquarters when this UI element is clicked. The click handler
 * is attached to the event trigger in Awake and removed in OnDestroy.
 */
using Controllers;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Cameras
{
    [RequireComponent(typeof(EventTriggerComponent))]
    public class CenterCameraHqUI : MonoBehaviour
    {
        [SerializeField] private EventTriggerComponent _eventTriggerComponent;

        private void Awake()
        {
            // The serialized reference may be unassigned, in which case clicks are never handled.
            if (_eventTriggerComponent)
            {
                _eventTriggerComponent.OnPointerClickAction += OnPointerClick;
            }
        }

        private void OnDestroy()
        {
            if (_eventTriggerComponent)
            {
                _eventTriggerComponent.OnPointerClickAction -= OnPointerClick;
            }
        }

        private void OnPointerClick(PointerEventData data)
        {
            // Without a main headquarters, the click does nothing.
            if (BuildingsController.MainHeadquarter == null)
                return;

            BuildingsController.MainHeadquarter.CentralizeCameraOnSelf();
        }
    }
}
