namespace GameInput
{
    /// <summary>
    /// A clickable whose info panel centres the camera on it when the panel switches to it.
    /// </summary>
    public interface IInfoPanelClickable : IClickable, ICameraCentralizable
    {
    }
}
