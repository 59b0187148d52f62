namespace Serialization
{
    /// <summary>
    /// Fired once a save has been read into SaveHandler.SaveData, for every loader to restore its part.
    /// </summary>
    public readonly struct OnLoadSignal
    {
    }
}
