namespace Gameplay.Signals
{
    /// <summary>
    /// Fired once the physics of a new game scene is set up, for structures to validate their places.
    /// </summary>
    public class PhysicInitializedSignal
    {
    }
}
