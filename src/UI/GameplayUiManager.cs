/*
 * Coordinates visibility and interaction blocking for the gameplay HUD canvases. Construct
 * receives the canvases through Zenject, stores each as a HiddenUIObject keyed by its runtime type
 * and subscribes to view-layer updates. Awake then reparents movable canvases under this object
 * and creates the tooltip parent and the top background. Public methods either mark a fixed set of
 * canvases for regular hiding, main-UI-layer hiding or interaction blocking, or apply one
 * operation to every stored entry. The main-UI-layer marks follow the view layers: they are set
 * when MainUILayer is inactive and cleared when it becomes active.
 */
using System;
using System.Collections.Generic;
using Gameplay.Mood;
using Gameplay.Research.UI;
using Gameplay.Weather.UI;
using UnityEngine;
using Gameplay.MapLayers;
using Zenject;
using Controllers;
using UI.AreaWork;
using UI.Effects;
using UI.InputTips;
using UITools;
using UnityEngine.Serialization;

namespace UI
{
    public class GameplayUiManager : MonoBehaviour
    {
        [SerializeField] private GameObject topBackgroundUIPrefab;

        private ViewLayersController _viewLayersController;

        /// <summary>
        /// Set once BlockInteraction has run on every entry, so later block requests only add
        /// marks; UnblockElements clears it.
        /// </summary>
        private bool _isBlockSomeElements=false;

        /// <summary>
        /// Keyed by each object's runtime type and replaced in Construct. Lookups use typeof, so an
        /// instance whose runtime type is a subclass would sit under the subclass key, and the
        /// typeof lookup would throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, HiddenUIObject> _hiddenUIObjects = new Dictionary<Type, HiddenUIObject>();

        public BuildingMenuCanvas BuildingMenuCanvas { get; private set; }
        public Transform ToolTipParent { get; private set; }

        [Inject]
        public void Construct(BuildingMenuCanvas buildingMenuCanvas,
            ViewLayersMenuCanvas layersMenuCanvas,
            SquadCanvas squadCanvas, ResearchLawsCanvas researchLawsCanvas,
            ResourcesPanelCanvas resourcesPanelCanvas, HamburgerMenuCanvas hamburgerMenuCanvas,
            TimePanelCanvas timePanelCanvas, ZoomCanvas zoomCanvas, AreaWorkMenuCanvas areaWorkMenuCanvas, MoodCanvas moodCanvas,
            BlipCanvas blipCanvas, ObjectiveCanvas objectiveCanvas, InfoPanelController infoPanelController,
            TransmissionSystem.UI.TransmissionCanvas transmissionCanvas, ViewLayersController viewLayersController,
            CitizensPanelCanvas citizensPanelCanvas, ResearchCanvas researchCanvas, InputTipsCanvas inputTipsCanvas,
            HqSelectionCanvas hqSelectionCanvas, WeatherPanelCanvas weatherPanelCanvas)
        {
            // Kept for Awake, which parents the tooltip object under this canvas.
            BuildingMenuCanvas = buildingMenuCanvas;

            _viewLayersController = viewLayersController;
            // Removed again in OnDestroy.
            _viewLayersController.OnLayersUpdated += OnLayerChanged;

            // Holds 19 entries. The InfoPanelController entry is keyed by the controller's type
            // but stores the canvas from GetInfoPanelsCanvas, so every typeof(InfoPanelController)
            // lookup reaches that canvas. Because the index initializer is used, a duplicate
            // runtime type would overwrite the earlier entry rather than throw.
            _hiddenUIObjects = new Dictionary<Type, HiddenUIObject>
            {
                [buildingMenuCanvas.GetType()] = buildingMenuCanvas,
                [layersMenuCanvas.GetType()] = layersMenuCanvas,
                [squadCanvas.GetType()] = squadCanvas,
                [researchLawsCanvas.GetType()] = researchLawsCanvas,
                [resourcesPanelCanvas.GetType()] = resourcesPanelCanvas,
                [hamburgerMenuCanvas.GetType()] = hamburgerMenuCanvas,
                [timePanelCanvas.GetType()] = timePanelCanvas,
                [zoomCanvas.GetType()] = zoomCanvas,
                [areaWorkMenuCanvas.GetType()] = areaWorkMenuCanvas,
                [moodCanvas.GetType()] = moodCanvas,
                [blipCanvas.GetType()] = blipCanvas,
                [objectiveCanvas.GetType()] = objectiveCanvas,
                [transmissionCanvas.GetType()] = transmissionCanvas,
                [citizensPanelCanvas.GetType()] = citizensPanelCanvas,
                [researchCanvas.GetType()] = researchCanvas,
                [infoPanelController.GetType()] = infoPanelController.GetInfoPanelsCanvas(),
                [inputTipsCanvas.GetType()] = inputTipsCanvas,
                [hqSelectionCanvas.GetType()] = hqSelectionCanvas,
                [weatherPanelCanvas.GetType()] = weatherPanelCanvas
            };
        }

        /// <summary>
        /// Relies on Construct having run first. With the initial empty dictionary nothing would be
        /// reparented, and a null BuildingMenuCanvas would throw on the tooltip step.
        /// </summary>
        private void Awake()
        {
            SetCanvasManagerAsParent();

            ToolTipParent = new GameObject("ToolTipParent").transform;
            // Passing false keeps the new object's local transform values, so the tooltip parent
            // sits at the canvas's local origin.
            ToolTipParent.SetParent(BuildingMenuCanvas.transform, false);

            // The background prefab is instantiated as a child of this manager.
            Instantiate(topBackgroundUIPrefab, transform);
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= OnLayerChanged;
        }

        /// <summary>
        /// Every layer update re-evaluates. An active MainUILayer clears the layer mark on every
        /// entry; otherwise the fixed list in HideMainUiLayer is marked.
        /// </summary>
        private void OnLayerChanged(ViewLayersData viewLayersData)
        {
            if(viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.MainUILayer))
            {
                ShowMainUiLayer();
                return;
            }
            
            HideMainUiLayer();
        }
            
        private void SetCanvasManagerAsParent()
        {
            foreach (var hiddenUIObject in _hiddenUIObjects.Values)
            {
                // SetParent without a second argument keeps the world position. Objects with
                // canChangeParent false keep their current parent.
                if (hiddenUIObject.canChangeParent) hiddenUIObject.transform.SetParent(transform);
            }
        }


        /// <summary>
        /// Marks 17 of the 19 entries; ObjectiveCanvas and HqSelectionCanvas are left out.
        /// </summary>
        public void HideHqSelectionUI()
        {
            _hiddenUIObjects[typeof(BuildingMenuCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(SquadCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(ResearchLawsCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(ResourcesPanelCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(HamburgerMenuCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(TimePanelCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(ZoomCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(AreaWorkMenuCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(BlipCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(MoodCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(TransmissionSystem.UI.TransmissionCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(ViewLayersMenuCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(CitizensPanelCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(InfoPanelController)].MarkRegularHiding();
            _hiddenUIObjects[typeof(ResearchCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(InputTipsCanvas)].MarkRegularHiding();
            _hiddenUIObjects[typeof(WeatherPanelCanvas)].MarkRegularHiding();
        }
        
        /// <summary>
        /// Marks every entry except ViewLayersMenuCanvas and HqSelectionCanvas. ShowMainUiLayer,
        /// reached through OnLayerChanged, clears the mark on all of them.
        /// </summary>
        public void HideMainUiLayer()
        {
            _hiddenUIObjects[typeof(BuildingMenuCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(SquadCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(ResearchLawsCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(ResourcesPanelCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(HamburgerMenuCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(TimePanelCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(ZoomCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(AreaWorkMenuCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(BlipCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(ObjectiveCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(MoodCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(TransmissionSystem.UI.TransmissionCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(CitizensPanelCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(InfoPanelController)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(ResearchCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(InputTipsCanvas)].MarkUILayerHiding();
            _hiddenUIObjects[typeof(WeatherPanelCanvas)].MarkUILayerHiding();
        }

        /// <summary>
        /// Unlike the marking methods, this forces each stored object hidden, HqSelectionCanvas
        /// included.
        /// </summary>
        public void HideAllElements()
        {
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.ForceHideElement();
            }
        }

        /// <summary>
        /// Clears the regular-hiding mark on every entry, whether HideHqSelectionUI marked it or
        /// not.
        /// </summary>
        public void TryToShowElements()
        {
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.UnmarkRegularHiding();
            }
        }

        /// <summary>
        /// Asks every stored entry, marked or not, to update its visibility.
        /// </summary>
        public void UpdateCanvasesVisibility()
        {
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.UpdateVisibility();
            }
        }

        private void ShowMainUiLayer()
        {
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.UnmarkUILayerHiding();
            }
        }

        /// <summary>
        /// Marks every entry except InputTipsCanvas and HqSelectionCanvas for blocking, then
        /// blocks.
        /// </summary>
        public void BlockInteractionGameplayElements()
        {
            _hiddenUIObjects[typeof(BuildingMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ViewLayersMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(SquadCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResearchLawsCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResourcesPanelCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(HamburgerMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(TimePanelCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ZoomCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(AreaWorkMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(BlipCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ObjectiveCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(MoodCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(TransmissionSystem.UI.TransmissionCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(CitizensPanelCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(InfoPanelController)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResearchCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(WeatherPanelCanvas)].MarkForBlockingInteraction();
            
            BlockElements();
        }

        /// <summary>
        /// A narrower set than BlockInteractionGameplayElements. BuildingMenuCanvas,
        /// TimePanelCanvas, AreaWorkMenuCanvas and CitizensPanelCanvas are not marked, and neither
        /// are InputTipsCanvas and HqSelectionCanvas.
        /// </summary>
        public void BlockInteractionBeforeTransmissionShow()
        {
            _hiddenUIObjects[typeof(ViewLayersMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(SquadCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResearchLawsCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResourcesPanelCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(HamburgerMenuCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ZoomCanvas)].MarkForBlockingInteraction();             
            _hiddenUIObjects[typeof(BlipCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ObjectiveCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(MoodCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(TransmissionSystem.UI.TransmissionCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(InfoPanelController)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(ResearchCanvas)].MarkForBlockingInteraction();
            _hiddenUIObjects[typeof(WeatherPanelCanvas)].MarkForBlockingInteraction();
            
            BlockElements();
        }
        
        /// <summary>
        /// Calls BlockInteraction on every entry, marked or not, and does so at most once until
        /// UnblockElements runs. For example, when BlockInteractionBeforeTransmissionShow is
        /// followed by BlockInteractionGameplayElements, the second call adds marks for
        /// BuildingMenuCanvas and three others. The guard then returns early, so BlockInteraction
        /// is not run again.
        /// </summary>
        private void BlockElements()
        {
            if(_isBlockSomeElements) return;
            
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.BlockInteraction();
            }

            _isBlockSomeElements = true;
        }

        /// <summary>
        /// Runs unconditionally: it unblocks every entry even if nothing was blocked, and reopens
        /// the guard in BlockElements.
        /// </summary>
        public void UnblockElements()
        {
            foreach (var hiddenObject in _hiddenUIObjects.Values)
            {
                hiddenObject.UnblockInteraction();
            }

            _isBlockSomeElements = false;
        }
    }
}
