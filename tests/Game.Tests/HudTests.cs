/*
 * Drives the HUD's camera controls in a running scene: the centre-on-HQ button, the compass, the
 * panel that blocks camera input while hovered, and the zoom slider. Click calls a control's
 * private EventTriggerComponent directly with a pointer event, so no real pointer or raycast is
 * needed. Where the camera moves, the test waits for it to settle before checking its position or
 * rotation.
 */
using System;
using System.Collections.Generic;
using Cameras;
using Controllers;
using UI;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class HudTests
    {
        [Fact]
        public void HudButtonsCentreTheCameraOnTheHqAndTurnItNorth() => Play.Run(CentreAndTurn);

        private static void Click(object button, string trigger)
        {
            ((EventTriggerComponent)Play.Get(button, trigger)).OnPointerClick(new PointerEventData(EventSystem.current));
        }

        private static IEnumerable<Func<bool>> CentreAndTurn()
        {
            yield return Play.Started;
            GameCamera camera = GameCamera.Active;
            Vector3 hq = BuildingsController.MainHeadquarter.transform.position;
            // The camera starts 300 units from the HQ on x and on z, so centring has ground to
            // cover before the one-decimal checks.
            camera.SetPosition(hq + new Vector3(300f, 0f, 300f));
            Click(Object.FindObjectOfType<CenterCameraHqUI>(), "_eventTriggerComponent");
            yield return () => !camera.IsMovingToCustomPosition;
            Assert.Equal(hq.x, camera.transform.position.x, 1);
            Assert.Equal(hq.z, camera.transform.position.z, 1);

            // The compass turns with the camera; a click turns the camera back north.
            var compass = Object.FindObjectOfType<NavigationButton>();
            // Turning the camera 90 degrees about y must turn the compass image's z angle by the
            // same 90 degrees.
            camera.SetYAxisRotation(90f);
            Assert.Equal(90f, ((RectTransform)Play.Get(compass, "compass")).localEulerAngles.z, 1);
            Click(compass, "eventTriggerComponent");
            // Once the compass's z angle is back at 0, the camera faces north again.
            yield return () => Mathf.Approximately(((RectTransform)Play.Get(compass, "compass")).localEulerAngles.z, 0f);

            // The pointer over the blocking panel holds the camera's zoom and moves.
            var blocker = Object.FindObjectOfType<CameraMovementBlockerUI>();
            var input = (GameCameraInput)camera.Input;
            blocker.OnPointerEnter(null);
            // Hovering sets all three blocks, and leaving clears all three.
            Assert.True(input.IsZoomBlocked && input.IsMovementMouseBlocked && input.IsMovementKeyboardBlocked);
            blocker.OnPointerExit(null);
            Assert.False(input.IsZoomBlocked || input.IsMovementMouseBlocked || input.IsMovementKeyboardBlocked);

            // The zoom slider pushed to its top takes the camera up; the zoom key brings it down and the slider follows.
            float height = camera.Zoom;
            var slider = (UnityEngine.UI.Slider)Play.Get(Object.FindObjectOfType<ZoomCanvas>(), "slider");
            // Slider value 1 is the top. The wait is for the zoom to rise more than 100 units
            // above where it started.
            slider.value = 1f;
            yield return () => camera.Zoom > height + 100f;
            // The camera's input is replaced by a key input from CameraKeysTests with a zoom of
            // -1, which brings the camera down.
            camera.Input = new CameraKeysTests.Keys { Zoom = -1f };
            yield return () => camera.Zoom < height + 100f;
            // The slider follows the camera: its value matches NormalizedGameZoom to three
            // decimals.
            Assert.Equal(camera.NormalizedGameZoom(), slider.value, 3);
        }
    }
}
