/*
 * Base handler that connects a group's pointer input to click, double-click and hover callbacks.
 * The constructor subscribes to the group's pointer-changed event, and each new pointer has its
 * release and mouse enter/exit events wired to the virtual handlers. Dispose removes these
 * handlers from the group's current pointer. A primary release either consumes a pending double
 * click and routes it to OnDoubleClick, or blinks the pointer and raises OnClicked. The bool sent
 * with OnClicked tells whether the released button is the one used for moving squads.
 */
using System;
using GameInput.Interfaces;
using Gameplay.Units.Icons;
using GameInput;
using Controllers;

namespace Gameplay.Units.MouseEventHandlers
{
    public class GroupMouseEventsHandler : IDisposable
    {
        protected readonly Group Group;
        protected GameKeysController _gameKeysController;
        

        /// <summary>
        /// Receives the group, the cursor, and whether the released button is the squad-move
        /// button.
        /// </summary>
        public event Action<Group, ICursor, bool> OnClicked;

        public GroupMouseEventsHandler(Group group, GameKeysController gameKeysController)
        {
            Group = group;
            Group.OnPointerChanged += OnPointerChanged;
            _gameKeysController = gameKeysController;
        }

        private void OnPointerChanged(Pointer pointer)
        {
            pointer.OnReleasedPrimaryAction += OnReleasedPrimary;
            pointer.OnReleasedSecondaryAction += OnReleasedSecondary;
            pointer.ClickableMonoBehaviour.MouseEnter += OnHovered;
            pointer.ClickableMonoBehaviour.MouseExit += OnUnhovered;
        }

        public void Dispose()
        {
            Group.OnPointerChanged -= OnPointerChanged;
            Group.Pointer.OnReleasedPrimaryAction -= OnReleasedPrimary;
            Group.Pointer.OnReleasedSecondaryAction -= OnReleasedSecondary;
            Group.Pointer.ClickableMonoBehaviour.MouseEnter -= OnHovered;
            Group.Pointer.ClickableMonoBehaviour.MouseExit -= OnUnhovered;
        }

        public virtual void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            // A double click skips the blink and OnClicked entirely; only OnDoubleClick runs.
            if (CursorsManager.DoubleClickedPrimary)
            {
                CursorsManager.ConsumeDoubleClick();
                OnDoubleClick(cursor);
                return;
            }

            Group.Pointer.Animator.PlayBlink();
            OnClicked?.Invoke(Group, cursor, !SquadMoverInput.IsMoveSquadByRMB);
        }
        
        /// <summary>
        /// Secondary releases neither blink the pointer nor check for double clicks.
        /// </summary>
        public virtual void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {
            OnClicked?.Invoke(Group, cursor, SquadMoverInput.IsMoveSquadByRMB);
        }

        /// <summary>
        /// Empty hooks for subclasses; the base does nothing on double click or hover.
        /// </summary>
        protected virtual void OnDoubleClick<T>(T cursor) where T : ICursor
        {
            
        }

        protected virtual void OnHovered()
        {
            
        }
        
        protected virtual void OnUnhovered()
        {
            
        }
    }
}
