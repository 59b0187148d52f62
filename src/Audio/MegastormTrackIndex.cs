namespace Audio
{
    /// <summary>
    /// Values of the music track-number parameter.
    /// </summary>
    public enum MegastormTrackIndex
    {
        One = 1
    }
}
