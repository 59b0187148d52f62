namespace Gameplay.Signals
{
    /// <summary>
    /// Fired when a squad is added, removed or changes state.
    /// </summary>
    public class SquadStateChangedSignal
    {
    }
}
