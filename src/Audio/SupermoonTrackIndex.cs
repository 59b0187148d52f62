namespace Audio
{
    /// <summary>
    /// Values of the music track-number parameter.
    /// </summary>
    public enum SupermoonTrackIndex
    {
        One = 1
    }
}
