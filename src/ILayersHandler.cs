/*
 * Gives access to a Zenject SignalBus and the ViewLayersController.
 */
using Gameplay.MapLayers;
using Zenject;

public interface ILayersHandler
{
    public SignalBus SignalBus { get; }
    public ViewLayersController ViewLayersController { get; }
}
