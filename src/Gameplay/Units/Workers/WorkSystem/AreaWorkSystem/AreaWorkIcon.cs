/*
 * Map marker for one area work, pooled through Zenject and rented by AreaWorkController. Spawning
 * binds it to a work, sets the type's icon and follows the work's position and progress events.
 * Despawning unbinds it, resets the ring and closes an info panel still showing that work.
 * Clicking toggles the area work info panel, wired for next and previous looping through the
 * controller, and a selection ring shows on hover or while the panel is open.
 */
using System;
using Controllers;
using GameInput;
using GameInput.Interfaces;
using Gameplay.GameResources;
using Gameplay.Notifications;
using Gameplay.Units.Player;
using Gameplay.Units.Player.Workers.WorkSystem.AreaWorkSystem;
using JetBrains.Annotations;
using Language;
using UI.InfoPanels;
using UI.InfoPanels.WorksPanels;
using UI.MapIcons;
using UI.StructureIcon;
using UnityEngine;
using Zenject;
using Object = UnityEngine.Object;

namespace Gameplay.Units.Workers.WorkSystem.AreaWorkSystem
{
    public class AreaWorkIcon : MapIcon, IPoolable<AreaWorkType, AreaWork, AreaWorkController>
    {
        /// <summary>
        /// Read by AreaWorkController to build the looping order of icons.
        /// </summary>
        [SerializeField] public ClickableMonoBehaviour clickableMonoBehaviour;
        [SerializeField] private AreaWorkAnimatorController areaWorkAnimatorController;
        [SerializeField] private SpriteRenderer selectionCircle;
        [SerializeField] private Color iconColor;
        [SerializeField] protected Utilities.CircleProgressBar progressRing;

        public override Color IconColor => iconColor;

        /// <summary>
        /// Starts true so a newly created icon stays hidden until spawned; IsNotInPool feeds it to
        /// the show condition.
        /// </summary>
        private bool _isInPool = true;
        
        /// <summary>
        /// While true, hover enter and exit leave the selection ring alone, so it stays visible
        /// with the panel open.
        /// </summary>
        private bool _isInfoPanelDisplayed;
        private InfoPanelController _infoPanelController;

        private AreaWorkController _areaWorkController;
        private AreaWork _areaWork;
        private AreaWorkType _areaWorkType;
        private AreaWorkPanel _areaWorkPanel;

        [Inject]
        public void Constructor(InfoPanelController infoPanelController, SignalBus signalBus)
        {
            // New icons start inactive; AreaWorkController activates one after spawning and wiring
            // it.
            gameObject.SetActive(false);
            _infoPanelController = infoPanelController;
            AddConditionToShow(IsNotInPool);
            _signalBus = signalBus;
            clickableMonoBehaviour.AddOnReleasedPrimaryAction(OnReleasedPrimary);
            selectionCircle.gameObject.SetActive(false);
            // Tint is applied here and again in SetIcon, so changing the sprite keeps the colour.
            spriteRenderer.color = iconColor;
            clickableMonoBehaviour.MouseEnter += HandleMouseEnter;
            clickableMonoBehaviour.MouseExit += HandleMouseExit;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            
            clickableMonoBehaviour.MouseEnter -= HandleMouseEnter;
            clickableMonoBehaviour.MouseExit -= HandleMouseExit;
        }

        public override void SetIcon(Sprite sprite)
        {
            base.SetIcon(sprite);
            spriteRenderer.color = iconColor;
        }

        public void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            HandleClick();
        }

        public void ChangeSelectionRingVisibility(bool isVisible)
        {
            selectionCircle.gameObject.SetActive(isVisible);
            _isInfoPanelDisplayed = isVisible;
        }

        void IPoolable<AreaWorkType, AreaWork, AreaWorkController>.OnSpawned(AreaWorkType areaWorkType, AreaWork areaWork, AreaWorkController areaWorkController)
        {
            _isInPool = false;
            _areaWorkType = areaWorkType;
            _areaWork = areaWork;
            _areaWorkController = areaWorkController;
            SetIcon(areaWorkType.Icon);
            // A reused icon starts from an empty progress ring.
            UpdateProgressRing(0);
            _areaWork.OnPositionUpdate += UpdatePosition;
            _areaWork.OnProgressUpdated += UpdateProgressRing;
        }

        void IPoolable<AreaWorkType, AreaWork, AreaWorkController>.OnDespawned()
        {
            _isInPool = true;

            // Closes the panel only if it still shows this icon's work, leaving a panel for
            // another work open.
            if (_areaWorkPanel != null && _areaWorkPanel.WorkBase == _areaWork)
            {
                _infoPanelController.CloseCurrentPanel(_areaWorkPanel);
            }
            
            // Unsubscribing before clearing _areaWork stops a released work from moving or filling
            // a pooled icon.
            _areaWork.OnPositionUpdate -= UpdatePosition;
            _areaWork.OnProgressUpdated -= UpdateProgressRing;
            UpdateProgressRing(0f);
            _areaWork = null;
        }

        private void HandleClick()
        {
            // A second click on the icon whose panel is open closes that panel instead of
            // reopening it.
            if (MonoBehaviourSingleton<InfoPanelController>.Instance.CurrentDisplayedPanel is AreaWorkPanel areaWorkPanel && areaWorkPanel.WorkBase == _areaWork)
            {
                MonoBehaviourSingleton<InfoPanelController>.Instance.CloseCurrentPanel(areaWorkPanel);
                ChangeSelectionRingVisibility(false);
                return;
            }
            // Other selections are cleared before the area work panel opens.
            _signalBus.Fire<ClearAllSelectedObjectsSignal>();
            var specificPanelInfo = _infoPanelController.ShowInfoPanelType(InfoPanelType.areaWork);
            _areaWorkPanel = specificPanelInfo as AreaWorkPanel;
            _areaWorkPanel.SetWorkBase(_areaWork);
            _areaWorkPanel.SetConceptSprite(_areaWorkType.Picture);
            _areaWorkPanel.SetIcon(_areaWorkType.Icon);
            // Lets the panel step to neighbouring area work icons through the controller's
            // GetNextElement and GetPreviousElement.
            _areaWorkPanel.SetPanelLooping(_areaWorkController, clickableMonoBehaviour);
            // Hides the selection ring when the panel is closed by any other route.
            _areaWorkPanel.OnClosePanelAction += OnClosePanelActionHandler;
            ChangeSelectionRingVisibility(true);

            //Name panel
            specificPanelInfo.FillName(LEManager.Get("Code.scavenging_task", false));
        }

        private bool IsNotInPool() => !_isInPool;

        public void UpdateProgressRing(float progress)
        {
            progressRing.SetProgress(progress);
        }

        public void HandleMouseEnter()
        {
            if (!_isInfoPanelDisplayed) 
            {
                selectionCircle.gameObject.SetActive(true);
            }
        }

        public void HandleMouseExit()
        {
            if (!_isInfoPanelDisplayed) 
            {
                selectionCircle.gameObject.SetActive(false);
            }
        }

        private void OnClosePanelActionHandler(SpecificPanelInfo specificPanelInfo)
        {
            ChangeSelectionRingVisibility(false);
        }

        private void UpdatePosition()
        {
            transform.position = _areaWork.GetPosition();
            // The billboard is refreshed after each move to the work's new position.
            Billboard.Refresh();
        }

        public void ShowNotification(NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            // Notification types without a case leave the current animation untouched.
            switch (notificationType)
            {
                case NotificationType.RegularNoWarnings:
                    areaWorkAnimatorController.PlayBackToDefaultStateAnim(1);
                    break;
                case NotificationType.Night:
                    areaWorkAnimatorController.PlayNightIconAnimation();
                    break;
                case NotificationType.NoPath:
                    areaWorkAnimatorController.PlayNoPathAnimation();
                    break;
                case NotificationType.NoWorkers:
                    areaWorkAnimatorController.PlayNoAssignedWorkersIconAnimation();
                    break;
            }
        }

        [UsedImplicitly]
        public class Pool : MonoPoolableMemoryPool<AreaWorkType, AreaWork, AreaWorkController, AreaWorkIcon>
        {
            /// <summary>
            /// Only defers to the base pool, which hands the three spawn arguments to OnSpawned.
            /// </summary>
            protected override void Reinitialize(AreaWorkType p1, AreaWork areaWork, AreaWorkController areaWorkController, AreaWorkIcon item)
            {
                base.Reinitialize(p1, areaWork, areaWorkController, item);
            }
        }
    }
}
