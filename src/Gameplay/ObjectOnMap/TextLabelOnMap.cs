/*
 * Keeps a map text label readable by turning it 180 degrees around its local z axis when it faces
 * away from the camera. It listens to camera rotation only while a renderer reports it visible,
 * and _initialized stops duplicate subscriptions.
 */
using Cameras;
using UnityEngine;

namespace Gameplay.ObjectOnMap
{
    public class TextLabelOnMap : MonoBehaviour
    {
        private bool _initialized;

        private void OnBecameVisible()
        {
            if (_initialized)
            {
                return;
            }
            
            _initialized = true;
            GameCamera.Active.OnCameraRotate += OnCameraRotated;
            
            UpdateRotation();
        }

        private void OnBecameInvisible()
        {
            if (!_initialized)
            {
                return;
            }
            
            _initialized = false;

            if (GameCamera.Active != null)
            {
                GameCamera.Active.OnCameraRotate -= OnCameraRotated;
            }
        }

        private void OnDestroy()
        {
            if (GameCamera.Active != null)
            {
                GameCamera.Active.OnCameraRotate -= OnCameraRotated;
            }
        }

        private void OnCameraRotated(float rotation)
        {
            UpdateRotation();
        }

        private void UpdateRotation()
        {
            // A negative dot means the label's up points against the camera's view: a dot of -0.6
            // flips it, while 0 or above leaves it as it is.
            if (Vector3.Dot(GameCamera.Active.transform.forward, transform.up) < 0)
            {
                transform.Rotate(0, 0, 180);
            }
        }
    }
}
