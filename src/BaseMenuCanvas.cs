/*
 * A menu canvas that, on injection, moves the injected top-background and back-panel canvases
 * under its own transform.
 */
using UI.EscMenu;
using UnityEngine;
using Zenject;

public class BaseMenuCanvas : UIObject
{
    [SerializeField]
    private TilesGridController tilesGridController;

    [Inject]
    public void Construct(TopBackgroundCanvas topBackgroundCanvas, BackPanelCanvas backPanelCanvas)
    {
        // SetParent with one argument keeps world position, so these canvases keep their on-screen
        // placement.
        topBackgroundCanvas.transform.SetParent(transform);
        backPanelCanvas.transform.SetParent(transform);
    }
}
