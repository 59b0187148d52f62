namespace Audio
{
    /// <summary>
    /// Values of the music track-number parameter.
    /// </summary>
    public enum NigthTrackIndex
    {
        One = 1,
        Two = 2
    }
}
