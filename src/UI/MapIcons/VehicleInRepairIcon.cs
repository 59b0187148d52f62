/*
 * Map icon for a vehicle in repair that adds click handling, a hover selection circle, a progress
 * ring and notification animations on top of MapIcon. Zenject calls Constructor, which sets the
 * default sprite and tint and hooks the click and hover events. Init must then supply the vehicle,
 * because RefreshState reads it. A click toggles the vehicle-in-repair info panel and the
 * selection ring together, and _isInfoPanelDisplayed stops hover from changing the ring while the
 * panel is open.
 */
using Controllers;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Player;
using GameInput;
using Gameplay.Vehicles;
using UI.InfoPanels;
using UI.StructureIcon;
using UnityEngine;
using Utilities;
using Zenject;
using GameInput.Interfaces;



namespace UI.MapIcons
{
    /// <summary>
    ///     Map icon shown for a vehicle that is in repair.
    /// </summary>
    public class VehicleInRepairIcon : MapIcon
    {
        #region Variables
        
        [SerializeField] public ClickableMonoBehaviour clickableMonoBehaviour;
        [SerializeField] private VehicleInRepairIconAnimatorController vehicleInRepairAnimatorController;
        [SerializeField] private SpriteRenderer selectionCircle;
        [SerializeField] private Color iconColor;
        
        [SerializeField] protected CircleProgressBar progressRing;
        [SerializeField] private Sprite defaultSprite;
        
        private bool _isInfoPanelDisplayed;
        
        private InfoPanelController _infoPanelController;

        public override Color IconColor => iconColor;

        private Vehicle _vehicle;
        #endregion

        #region MonoBehaviourMethods
        /// <summary>
        ///     Injection method used by Zenject to provide dependencies.
        /// </summary>
        /// <param name="infoPanelController"></param>
        /// <param name="signalBus"></param>
        [Inject]
        public void Constructor(InfoPanelController infoPanelController,
                                SignalBus signalBus)
        {
            // SetIcon resets the colour to white, so the iconColor tint is applied after it.
            SetIcon(defaultSprite);
            

            _infoPanelController = infoPanelController;

            _signalBus = signalBus;


            clickableMonoBehaviour.AddOnReleasedPrimaryAction(OnReleasedPrimary);

 
            
            selectionCircle.gameObject.SetActive(false);
            
            spriteRenderer.color = iconColor;

            clickableMonoBehaviour.MouseEnter += HandleMouseEnter;
            clickableMonoBehaviour.MouseExit += HandleMouseExit;
        }

        public void Init(Vehicle vehicle)
        {
            _vehicle = vehicle;
        }

        protected override void OnDestroy()
        {
            // base.OnDestroy unsubscribes from the signals and raises OnMapIconDestroyed before
            // the hover handlers are removed.
            base.OnDestroy();
            clickableMonoBehaviour.MouseEnter -= HandleMouseEnter;
            clickableMonoBehaviour.MouseExit -= HandleMouseExit;
        }

        #endregion

        #region ClickMethods
        public void OnReleasedPrimary<T>(T cursor) where T :ICursor
        {
            HandleClick();
        }
        #endregion

        #region other


        private void HandleClick()
        {

            // If the panel already on screen is a VehicleInRepairPanel for this same vehicle, the
            // click closes it. Otherwise all selections are cleared, the panel is opened and the
            // ring is shown.
            VehicleInRepairPanel vehiclePanel = MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel as VehicleInRepairPanel;
            if(vehiclePanel != null && vehiclePanel.DisplayedVehicle == _vehicle)
            {
                MonoBehaviourSingleton <InfoPanelController>.Instance.CloseCurrentPanel(vehiclePanel);
                ChangeSelectionRingVisibility(false);
                return;
            }
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            _infoPanelController.ShowInfoPanelType(InfoPanelType.vehicle_in_repair);
            ChangeSelectionRingVisibility(true);
        }

        public void ChangeSelectionRingVisibility(bool isVisible)
        {
            selectionCircle.gameObject.SetActive(isVisible);
            // The ring and the flag change together so the hover handlers leave the ring alone
            // while the panel is open.
            _isInfoPanelDisplayed = isVisible;
        }
        
        public void UpdateProgressRing(float progress)
        {
            progressRing.SetProgress(progress);
        }

        public void HandleMouseEnter()
        {
            if(!_isInfoPanelDisplayed)
                selectionCircle.gameObject.SetActive(true);
        }

        public void HandleMouseExit()
        {
            if(!_isInfoPanelDisplayed)
                selectionCircle.gameObject.SetActive(false);
        }

        public override void SetActivateState(bool active)
        {
            base.SetActivateState(active);

            // Only deactivation restarts the animator controller; activation leaves it as it is.
            if (!active)
            {
                vehicleInRepairAnimatorController.Restart();
            }
        }

        public void ShowNotification(NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            // Notification types that are not listed leave the current animation unchanged.
            switch (notificationType)
            {
                case NotificationType.RegularNoWarnings:
                    vehicleInRepairAnimatorController.PlayBackToDefaultStateAnim(1);
                    break;
                case NotificationType.NoWorkers:
                    vehicleInRepairAnimatorController.PlayNoAssignedWorkersIconAnimation();
                    break;
                case NotificationType.NoResources:
                    vehicleInRepairAnimatorController.PlayNoResourcesIconAnimation(resourceID);
                    break;
                case NotificationType.NoPath:
                    vehicleInRepairAnimatorController.PlayNoPathAnimation();
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Replaces the base check. Show conditions and includeLayer are ignored, and the
        /// GameObject is toggled directly, so ActiveStateChanged is not raised and the animator
        /// restart is skipped. When the vehicle is not in repair, nothing changes at all. This
        /// needs Init to have set _vehicle.
        /// </summary>
        protected override void RefreshState()
        {
            if(_vehicle.VehicleState != Vehicle.VehicleStates.InRepair)
            {
                return;
            }
            if (!IsSpecificLayerActivated)
            {
                gameObject.SetActive(false);
                return;
            }

            if (!_inCorrectZoom)
            {
                gameObject.SetActive(false);
                return;
            }
            
            gameObject.SetActive(true);
        }
    }
}
