namespace Audio
{
    /// <summary>
    /// Values of the music track-number parameter.
    /// </summary>
    public enum DayTrackIndex
    {
        One = 1
    }
}
