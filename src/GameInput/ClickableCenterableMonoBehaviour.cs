/*
 * A clickable component that can also center the active game camera on its own transform, using
 * the camera's zoom.
 */
using Cameras;

namespace GameInput
{
    public class ClickableCenterableMonoBehaviour : ClickableMonoBehaviour, IInfoPanelClickable, IClickable,
        ICameraCentralizable
    {
        public void CentralizeCameraOnSelf()
        {
            GameCamera.Active.CenterOnObjectWithCamZoom(transform);
        }
    }
}
