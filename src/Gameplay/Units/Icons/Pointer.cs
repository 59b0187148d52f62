/*
 * Base component for a group's map pointer. It owns the icon sprites, frame, trailing line, click
 * collider and an animator, turns click releases into events, and rebuilds its look from a group's
 * state. Visibility is tracked in one flag that Show, Hide and their immediate forms set, and that
 * view-layer updates and death playback read back. Instances are pooled: despawning detaches the
 * billboard, drops the event subscribers and moves the pointer to the origin, so a reused pointer
 * carries nothing from its last group.
 */
namespace Gameplay.Units.Icons
{
    using System;
    using ScriptableObjectScripts.Containers;
    using GameInput;
    using GameInput.Interfaces;
    using DG.Tweening;
    using Gameplay.Core.Icons;
    using Gameplay.MapLayers;
    using Gameplay.Units.Cursors;
    using Gameplay.Units.Icons.Animations;
    using Gameplay.Units.Interfaces;
    using Gameplay.Units.States;
    using Gameplay.Vehicles;
    using Player;
    using UnityEngine;
    using Utilities;
    using Utilities.Extensions;
    using Zenject;
    using ExchangeInactiveState = Gameplay.Units.States.ExchangeInactiveState;

    public abstract class Pointer : MonoBehaviour
    {
        /// <summary>
        /// PointersInstaller binds this pool once for each pointer type.
        /// </summary>
        public class Pool<T> : MonoMemoryPool<T> where T : Pointer
        {
            protected override void OnDespawned(T item)
            {
                base.OnDespawned(item);

                item.Billboard.SetStack(null, true);

                // Listeners are cleared so a respawned pointer does not fire into the handlers of
                // its previous owner.
                item.ClearEvents();
                item.transform.position = Vector3.zero;
            }
        }
        
        [SerializeField]
        private Billboard _billboard;
        [SerializeField]
        private ClickableMonoBehaviour clickableMonoBehaviour;
        [SerializeField]
        private SpriteRenderer houseIcon;
        [SerializeField]
        private SpriteRenderer _icon;
        [SerializeField]
        private SpriteRenderer _smallIcon;
        [SerializeField]
        private SpriteRenderer _frame;
        [SerializeField]
        private LineRenderer _line;
        [SerializeField]
        private GroupPointerAnimator _animator;
        [SerializeField]
        private Collider _pointerCollider;
        
        /// <summary>
        /// Awake sets _isVisible to true, and UpdateVisibilityState and PlayDeath rely on it.
        /// </summary>
        private bool _isVisible;
        private bool _isHighlighted;

        private ViewLayersController _viewLayersController;
        
        /// <summary>
        /// When this is null the pointer ignores view-layer updates; when it is set, the billboard
        /// follows whether that layer is active.
        /// </summary>
        public SpecificViewLayerType? SpecificViewLayerType;

        public abstract void UpdateStatusIcon(PlayerGroupStatusHandler playerGroupStatusHandler);
        public abstract void SetWeaponIcon(Sprite icon);
        public abstract void SetWeaponIconState(bool active);
        public abstract void ShowTooltipPopup(global::Radio.RadioMessage radioMessage);
        public abstract void UpdateSquadCount(int count, int countMax);
        public abstract void SetTargetType(bool targetIsBuilding);
        public abstract void ShowStatuses();
        public abstract void HideStatuses();
        public abstract void SetProgress(float progress);
        public abstract void ShowProgressBar();
        public abstract void HideProgressBar();
        public abstract void SetVehicleStatus(Vehicle.VehicleStates vehicleState);
        public abstract void EnableMembersIndicators();
        public abstract void DisableMembersIndicators();

        public Group Group { get; private set; }

        public GroupPointerAnimator Animator
        {
            get { return _animator; }
        }

        public ClickableMonoBehaviour ClickableMonoBehaviour
        {
            get { return clickableMonoBehaviour; }
        }

        public Billboard Billboard
        {
            get
            {
                return _billboard;
            }
        }
        
        public bool IsHighlighted
        {
            get { return _isHighlighted; }
        }

        public Sprite Icon
        {
            get { return _icon.sprite; }
        }

        public event Action<ICursor> OnReleasedPrimaryAction;
        public event Action<ICursor> OnReleasedSecondaryAction;

        protected virtual void Awake()
        {
            // OnReleasedPrimary is generic, so it is closed over ICursor here to fit the handler
            // type.
            clickableMonoBehaviour.AddOnReleasedPrimaryAction(OnReleasedPrimary<ICursor>);
            clickableMonoBehaviour.AddOnReleasedSecondaryAction(OnReleasedSecondary);

            _isVisible = true;
            _isHighlighted = false;
        }

        [Inject]
        public void Construct(
            ViewLayersController viewLayersController)
        {
            _viewLayersController = viewLayersController;
        }

        public void SetGroup(Group group)
        {
            this.Group = group;
        }

        private void OnDestroy()
        {
            _viewLayersController.OnLayersUpdated -= OnLayersUpdated;
        }

        public void OnLayersUpdated(ViewLayersData viewLayersData)
        {
            if (SpecificViewLayerType.HasValue == false)
            {
                return;
            }
            
            // The billboard is toggled directly, then the remembered visibility is reapplied
            // immediately, so the collider and animator catch up without an animated transition.
            bool active = viewLayersData.IsSpecificLayerActive(SpecificViewLayerType.Value);
            _billboard.gameObject.SetActive(active);
            UpdateVisibilityState();
        }

        private void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            OnReleasedPrimaryAction?.Invoke(cursor);
        }

        private void UpdateVisibilityState()
        {
            if (_isVisible)
            {
                ShowImmediately();
            }
            else
            {
                HideImmediately();
            }
        }

        private void OnReleasedSecondary(ICursor obj)
        {
            OnReleasedSecondaryAction?.Invoke(obj);
            
            // After the listeners run, a release by the squad cursor also blinks the animator.
            if (obj is SquadCursor)
            {
                Animator.PlayBlink();
            }
        }

        public bool IsVisible()
        {
            return _isVisible;
        }

        public virtual void Show()
        {
            Billboard.Refresh();
            // Show enables the collider before animating and Hide disables it afterwards, so in
            // both cases clicks are possible only while the pointer counts as visible.
            _pointerCollider.enabled = true;
            Animator.PlayShow();
            _isVisible = true;
        }
        
        public virtual void Hide()
        {
            Animator.PlayHide();
            _isVisible = false;
            _pointerCollider.enabled = false;
        }

        public virtual void ShowImmediately()
        {
            Billboard.Refresh();
            _pointerCollider.enabled = true;
            Animator.PlayShowImmediately();
            _isVisible = true;
        }

        public virtual void HideImmediately()
        {
            Animator.PlayHideImmediately();
            _isVisible = false;
            _pointerCollider.enabled = false;
        }
        
        public float PlayDeath()
        {
            // A hidden pointer plays no death and reports 0. A visible one returns the animator's
            // value, for example 1 for CirclePointerAnimation and 0 for EmptyPointerAnimator.
            if (_isVisible)
            {
                return Animator.PlayDeath();
            }
            return 0f;
        }

        public virtual void UpdateState(IGroup group)
        {
            // A VirtualGroup gets only its icons and the outdoor state. Any other IGroup must be a
            // Group, or the cast below throws InvalidCastException.
            if (group is Units.Virtual.VirtualGroup virtualGroup)
            {
                UpdateStateForVirtualGroup(virtualGroup);
            }
            else
            {
                UpdateStateForGroup((Group) group);
            }
        }

        private void UpdateStateForVirtualGroup(Units.Virtual.VirtualGroup virtualGroup)
        {
            // A virtual group stays unhighlighted and is drawn outdoors; no colour, count or
            // status is changed here.
            UnhighlightIcon();
            SetIcon(virtualGroup.Draft.Icons.iconSprite, virtualGroup.Draft.Icons.smallIconSprite);
            SetIndoorsState(false);
        }

        private void UpdateStateForGroup(Group group)
        {
            GroupIcons icons = group.GetIcons();

            SetIcon(icons.iconSprite, icons.smallIconSprite);
            // A group counts as indoors whenever IsNull reports its Enterable as not null, which
            // swaps the main icon for the house and small icons.
            bool isIndoors = !group.Enterable.IsNull();
            SetIndoorsState(isIndoors);
            // Being in HideState is passed on as the underground state, which InfectedPointer is
            // the only shown pointer to act on.
            SetUndergroundState(group.StateMachine.InState<HideState>());

            // Any highlight is dropped on every state update.
            UnhighlightIcon();

            if (group.StateMachine.InState<InactiveState>()
                || group.StateMachine.InState<ExchangeInactiveState>())
            {
                // Inactive groups are grey; every other group takes its own colour.
                SetColor(Color.gray);
            }
            else
            {
                SetColor(group.GetColor(false));
            }

            // Member indicators and the vehicle progress bar appear only for player groups.
            if (group.Fraction == Fraction.Player)
            {
                EnableMembersIndicators();
            }
            else
            {
                DisableMembersIndicators();
            }

            // Statuses are hidden on each refresh until a later ShowStatuses call brings them
            // back.
            HideStatuses();

            // The bar shows only for a player group that has a vehicle; an enemy group with a
            // vehicle still has it hidden.
            if (group.VehicleHandler.HaveVehicle()
                && group.Fraction == Fraction.Player)
            {
                ShowProgressBar();
            }
            else
            {
                HideProgressBar();
            }
        }

        public void SetIcon(Sprite sprite, Sprite smallSprite)
        {
            _icon.sprite = sprite;

            _smallIcon.sprite = smallSprite;
        }

        public virtual void SetColor(Color color)
        {
            _icon.color = color;
            _smallIcon.color = color;
            _frame.color = color;
            houseIcon.color = color;

            
            // The line fades along its length: opaque red (1,0,0,1) at the start becomes (1,0,0,0)
            // at the end, keeping the hue.
            var colorEnd = color;
            colorEnd.a = 0;

            _line.endColor = colorEnd;
            _line.startColor = color;
        }

        public virtual void HighlightIcon()
        {
            _isHighlighted = true;
        }

        public virtual void UnhighlightIcon()
        {
            _isHighlighted = false;
        }
        
        public virtual void SetIndoorsState(bool isIndoors)
        {
            // The indoor and outdoor icons are exclusive: indoors shows the house and small icons
            // and hides the main icon, and outdoors does the reverse.
            houseIcon.gameObject.SetActive(isIndoors);
            _smallIcon.gameObject.SetActive(isIndoors);
            _icon.gameObject.SetActive(!isIndoors);
        }

        /// <summary>
        /// This does nothing by default; a subclass that can go underground overrides it.
        /// </summary>
        public virtual void SetUndergroundState(bool state)
        {
        }

        protected void ClearEvents()
        {
            OnReleasedPrimaryAction = null;
            OnReleasedSecondaryAction = null;
            ClickableMonoBehaviour.ClearEvents();
        }
    }
}
