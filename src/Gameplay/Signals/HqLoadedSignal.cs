namespace Gameplay.Signals
{
    /// <summary>
    /// Fired once the headquarters building is on the map, new or loaded.
    /// </summary>
    public class HqLoadedSignal
    {
    }
}
