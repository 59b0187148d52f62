namespace Gameplay.Signals
{
    /// <summary>
    /// Fired once the starting workers of a new game exist.
    /// </summary>
    public class InitialWorkersCreatedSignal
    {
    }
}
