/*
 * Holds a ViewLayersController for passing to UI code as a single value.
 */
using Gameplay.MapLayers;

public struct DataForUI
{
    public ViewLayersController LayersController { get; private set; }

    public DataForUI(ViewLayersController layersController)
    {
        LayersController = layersController;
    }
}
