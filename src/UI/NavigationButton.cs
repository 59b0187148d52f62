/*
 * Drives a compass button that turns with the game camera and points the camera north when
 * clicked. `Start` caches the active camera and subscribes to its rotation event and to the
 * pointer events of `eventTriggerComponent`; `OnDestroy` removes the same handlers. A click
 * reaches two handlers in the order they were added: first the camera turns to a Y angle of 0,
 * then the cursor resets to the default unless a `SquadCursor` is current. Hover shows or hides
 * the `onMouseOverIcon` overlay, which turns together with the compass.
 */
using Cameras;
using GameInput;
using Gameplay.Units.Cursors;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI
{
    public class NavigationButton : MonoBehaviour
    {
        [SerializeField]
        private RectTransform compass;
        [SerializeField]
        private RectTransform onMouseOverIcon;
        [SerializeField]
        private EventTriggerComponent eventTriggerComponent;

        /// <summary>
        /// Cached in `Start` so that `OnDestroy` unsubscribes from the same camera it subscribed
        /// to.
        /// </summary>
        private GameCamera _gameCamera;

        private void Start()
        {
            _gameCamera = GameCamera.Active;
            _gameCamera.OnCameraRotate += RotateCompass;
            eventTriggerComponent.OnPointerClickAction += SetCameraToNorth;
            eventTriggerComponent.OnPointerEnterAction += OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction += OnPointerExitHandler;
            eventTriggerComponent.OnPointerClickAction += OnPointerClickHandler;
        }

        private void OnDestroy()
        {
            _gameCamera.OnCameraRotate -= RotateCompass;
            eventTriggerComponent.OnPointerClickAction -= SetCameraToNorth;
            eventTriggerComponent.OnPointerEnterAction -= OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction -= OnPointerExitHandler;
            eventTriggerComponent.OnPointerClickAction -= OnPointerClickHandler;
        }

        /// <summary>
        /// Keeps the current X and Y local angles and sets only Z to the camera angle, so both
        /// graphics spin in the UI plane. For example, an angle of 90 turns the compass a quarter
        /// turn about Z.
        /// </summary>
        private void RotateCompass(float angle)
        {
            compass.localRotation = Quaternion.Euler(compass.localEulerAngles.x, compass.localEulerAngles.y, angle);
            onMouseOverIcon.localRotation = Quaternion.Euler(compass.localEulerAngles.x, compass.localEulerAngles.y, angle);
        }

        private void SetCameraToNorth(PointerEventData eventData)
        {
            GameCamera.Active.RotateYAxisTo(0f);
        }

        private void OnPointerEnterHandler(PointerEventData eventData)
        {
            onMouseOverIcon.gameObject.SetActive(true);
        }

        private void OnPointerExitHandler(PointerEventData eventData)
        {
            onMouseOverIcon.gameObject.SetActive(false);
        }

        /// <summary>
        /// A squad cursor stays active after the click; any other cursor is swapped for the default
        /// one.
        /// </summary>
        private void OnPointerClickHandler(PointerEventData eventData)
        {
            if(CursorsManager.CurrentCursor is SquadCursor)
            {
                return;
            }

            CursorsManager.SelectDefaultCursor();
        }
    }
}
