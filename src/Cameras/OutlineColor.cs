namespace Cameras
{
    /// <summary>
    /// Indexes of the outline colours a structure outline switches between.
    /// </summary>
    public enum OutlineColor
    {
        BuildColor = 0,
        SelectedColor = 1,
        AdaptationInProgrerssColor = 2
    }
}
