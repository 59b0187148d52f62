/*
 * Creates the view layers menu when the hidden UI object initializes. Zenject injects the layers
 * controller and the signal bus. `Init` then builds a `LayerInterfaceWindow`, gives it those
 * references, and initializes it with `layersMenuView` under this transform.
 */
using Gameplay.MapLayers;
using UITools;
using UnityEngine;
using Zenject;

namespace UI
{
    public class ViewLayersMenuCanvas : HiddenUIObject
    {
        [SerializeField]
        private LayersMenuView layersMenuView;

        public LayerInterfaceWindow LayerInterfaceWindow { get; private set; }

        private ViewLayersController _layersController;

        private SignalBus _signalBus;

        /// <summary>
        /// Reads through `LayerInterfaceWindow`, which stays null until `Init` has run.
        /// </summary>
        public bool IsLayersMenuOpened
        {
            get => LayerInterfaceWindow.OpenLayersButton.IsMenuOpened;
        }

        [Inject]
        public void Inject(ViewLayersController layersController, SignalBus signalBus)
        {
            _signalBus = signalBus;
            _layersController = layersController;
        }

        protected override void Init()
        {
            base.Init();

            LayerInterfaceWindow = new LayerInterfaceWindow();
            // References are set before `Init` so the window has its controller and signal bus
            // when it builds its view.
            LayerInterfaceWindow.SetReferences(_layersController, _signalBus);
            LayerInterfaceWindow.Init(layersMenuView, transform);
        }
    }
}
