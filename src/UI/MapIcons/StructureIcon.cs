/*
 * Drives a structure's map icon: its HP ring, colors, selection ring, notification animations and
 * visibility. Structure lifecycle callbacks set the ring fill and choose a color through the
 * painter, while SetHpBarFillAmount shows the ring only for fills above zero and up to one, then
 * re-checks visibility. RefreshState decides whether the icon GameObject is shown by checking, in
 * this order, a forced hide from SetActive, the map layer, the ring and the zoom. Hover events
 * from the clickable component show the selection ring unless ChangeSelectionRingVisibility has
 * pinned it, and the workers info is handed to a child component that AssignStructure sets up.
 */
using GameInput;
using Gameplay.GameResources;
using Gameplay.MapLayers;
using Gameplay.Notifications;
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.StateMachine;
using Gameplay.Units.Player.Workers.WorkSystem;
using JetBrains.Annotations;
using ScriptableObjectScripts.UI;
using UnityEngine;
using TMPro;
using Settings;
using UI.StructureIcon;
using Utilities;
using Utilities.Extensions;
using Zenject;


namespace UI.MapIcons
{
    public class StructureIcon : MapIcon
    {
        [SerializeField] private ClickableMonoBehaviour clickableMonoBehaviour;

        [SerializeField] private CircleProgressBar radianHpBar;
        [SerializeField] private StructureIconAnimatorController structureIconAnimatorController;
        [SerializeField] private StructureIconPainter structureIconPainter;
        [SerializeField] private SpriteRenderer selectionRing;
        [SerializeField] private StructureIconWorkersInfo iconInfo;

        /// <summary>
        /// Fill from the last SetHpBarFillAmount call, compared with the next fill to detect
        /// damage.
        /// </summary>
        private float _lastFill;
        /// <summary>
        /// Set by SetActive(false); while it is true, RefreshState keeps the icon hidden whatever
        /// the layer, ring or zoom.
        /// </summary>
        private bool _forcedDisable;

        /// <summary>
        /// True while ChangeSelectionRingVisibility has pinned the selection ring, which stops
        /// hover events from toggling it.
        /// </summary>
        private bool _isInfoPanelDisplayed;

        public Color CurrentColor => structureIconPainter.CurrentIconColor;
        public StructureIconAnimatorController StructureIconAnimator => structureIconAnimatorController;
        public StructureIconPainter Painter => structureIconPainter;
        public ClickableMonoBehaviour ClickableMonoBehaviour => clickableMonoBehaviour;

        #region Initialization

        /// <summary>
        /// Zenject calls this on injection: the icon starts in the constructing color with the ring
        /// hidden, and it subscribes to hover events, which OnDestroy unsubscribes.
        /// </summary>
        [Inject]
        void Construct()
        {
            structureIconPainter.SetConstructingColor();
            selectionRing.gameObject.SetActive(false);
            _isInfoPanelDisplayed = false;
            clickableMonoBehaviour.MouseEnter += HandleMouseEnter;
            clickableMonoBehaviour.MouseExit += HandleMouseExit;
        }
        
        public override void Start()
        {
            base.Start();
            PrepareToAdapt();
        }
        
        protected override void OnDestroy()
        {
            base.OnDestroy();
            clickableMonoBehaviour.MouseEnter -= HandleMouseEnter;
            clickableMonoBehaviour.MouseExit -= HandleMouseExit;
        }

        public void Reset()
        {
            SetHpBarFillAmount(0f, false);
        }

        public void AssignStructure(Structure structure)
        {
            iconInfo.Initialize(structure);
        }
        
        #endregion

        #region Structure adapting updates

        /// <summary>
        /// A last fill of zero means no fill has been set yet, so a fill of 0 is applied without
        /// the blink to hide the HP ring and refresh visibility.
        /// </summary>
        private void PrepareToAdapt()
        {
            if (_lastFill == 0)
            {
                SetHpBarFillAmount(0f, false);
            }
        }

        /// <summary>
        /// Shows the ring directly without calling RefreshState, so the icon's own visibility is
        /// not re-checked here.
        /// </summary>
        public void OnStructureCompleted()
        {
            radianHpBar.gameObject.SetActive(true);
            structureIconPainter.SetCompletedColor();
        }

        /// <summary>
        /// Clears the fill without the damage blink, then hides the ring and switches to the ruined
        /// color.
        /// </summary>
        public void OnStructureRuined()
        {
            SetHpBarFillAmount(0f, false);
            radianHpBar.gameObject.SetActive(false);
            structureIconPainter.SetRuinedColor();
        }

        public void OnStructureRepair()
        {
            radianHpBar.gameObject.SetActive(true);
            structureIconPainter.SetRepairColor();
        }
        
        public void OnExtraAdaptingStart()
        {
            SetHpBarFillAmount(0f,false);
            structureIconPainter.SetRepairColor();
        }
        
        /// <summary>
        /// A full fill of 1 keeps the ring visible while the icon takes the repair color.
        /// </summary>
        public void OnDeadaptationStart()
        {
            SetHpBarFillAmount(1f,false);
            structureIconPainter.SetRepairColor();
        }

        public void SetConstructingColors()
        {
            structureIconPainter.SetConstructingColor();
        }
        #endregion
        
        /// <summary>
        /// The ring is shown only when 0 &lt; amount &lt;= 1: 0 or 1.2 hide it, 0.5 shows it. Its
        /// state must be set before RefreshState, which reads it. A blink plays only when the fill
        /// drops and useCoroutine is true: 0.8 then 0.5 blinks, 0.5 then 0.8 does not.
        /// </summary>
        public void SetHpBarFillAmount(float amount, bool useCoroutine = true)
        {
            radianHpBar.gameObject.SetActive(amount <= 1 && amount > 0);

            RefreshState();
            
            radianHpBar.SetProgress(amount);

            // Both operands are evaluated here, but the result is the same as requiring both
            // conditions.
            if (_lastFill > amount & useCoroutine)
            {
                StructureIconAnimator.PlayDamageBlink();
            }

            _lastFill = amount;
        }

        /// <summary>
        /// Hiding sets the forced flag and deactivates the icon at once; showing clears the flag
        /// and leaves the decision to RefreshState, so the layer or zoom can still keep the icon
        /// hidden.
        /// </summary>
        public override void SetActive(bool active)
        {
            _forcedDisable = !active;
            
            structureIconAnimatorController.SetIconVisibilityStatus(active);
            
            if (active)
            {
                RefreshState();
            }
            else
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// The order sets priority: a forced hide or an inactive layer always hides the icon; a
        /// visible HP ring shows it even at the wrong zoom; otherwise the zoom decides.
        /// </summary>
        protected override void RefreshState()
        {
            if (_forcedDisable)
            {
                gameObject.SetActive(false);
                return;
            }

            if (!IsSpecificLayerActivated)
            {
                gameObject.SetActive(false);
                return;
            }
            
            if (radianHpBar.gameObject.activeSelf)
            {
                gameObject.SetActive(true);
                return;
            }
            
            if (!_inCorrectZoom)
            {
                gameObject.SetActive(false);
                return;
            }

            gameObject.SetActive(true);
        }

        /// <summary>
        /// Pins the ring so that hover events leave it alone while it is visible; hiding clears the
        /// pin even if the pointer is still over the icon.
        /// </summary>
        public void ChangeSelectionRingVisibility(bool isVisible)
        {
            selectionRing.gameObject.SetActive(isVisible);
            _isInfoPanelDisplayed = isVisible;
        }

        private void HandleMouseEnter()
        {
            if (!_isInfoPanelDisplayed)
            {
                selectionRing.gameObject.SetActive(true);
            }
        }

        private void HandleMouseExit()
        {
            if (!_isInfoPanelDisplayed)
            {
                selectionRing.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Maps each notification type to its animation; resourceID is used only for NoResources,
        /// and types not listed here do nothing.
        /// </summary>
        public void ShowNotification(NotificationType notificationType, ResourceID resourceID = ResourceID.None)
        {
            switch (notificationType)
            {
                case NotificationType.RegularNoWarnings:
                    structureIconAnimatorController.PlayBackToDefaultStateAnim(1f);
                    break;
                case NotificationType.Night:
                    structureIconAnimatorController.PlayNightIconAnimation(null);
                    break;
                case NotificationType.NoWorkers:
                    structureIconAnimatorController.PlayNoAssignedWorkersIconAnimation();
                    break;
                case NotificationType.NoResources:
                    structureIconAnimatorController.PlayNoResourcesIconAnimation(resourceID);
                    break;
                case NotificationType.NoStockroomSpace:
                    structureIconAnimatorController.PlayNoRoomInStockroomAnimation(null);
                    break;
                case NotificationType.NoPath:
                    structureIconAnimatorController.PlayNoPathAnimation();
                    break;
                case NotificationType.Winter:
                    structureIconAnimatorController.PlayWinterIconAnimation(null);
                    break;
            }
        }
        
        public void SetLocalScale(Vector3 localScale)
        {
            transform.localScale = localScale;
        }

        /// <summary>
        /// Zenject factory that creates StructureIcon instances.
        /// </summary>
        [UsedImplicitly]
        public class Factory : PlaceholderFactory<StructureIcon>
        {
        }
    }
}
