/*
 * Contract for objects the camera can be centered on.
 */
namespace GameInput
{
    public interface ICameraCentralizable
    {
        void CentralizeCameraOnSelf();
    }
}
