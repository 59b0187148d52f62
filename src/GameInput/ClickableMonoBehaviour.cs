/*
 * A collider-backed clickable component. It tracks pointer hover and raises enter, exit and
 * destroy events. It passes primary and secondary release calls to subscribers added through the
 * internal Add methods. It keeps a click priority that can be overridden for a while and then
 * restored to its default.
 */
using System;
using GameInput.Interfaces;
using UnityEngine;

namespace GameInput
{
    public class ClickableMonoBehaviour : MonoBehaviour, IClickable
    {
        [SerializeField]
        private Collider _collider;

        [SerializeField]
        private int clickPriority;

        public Collider Collider => _collider;
        public int ClickPriority => clickPriority;
        public int DefaultClickPriority => _defaultClickPriority;
        public string Id { get; protected set; }
        public bool IsHovered { get; private set; }

        private event Action<ICursor> OnReleasedPrimaryAction;
        private event Action<ICursor> OnReleasedSecondaryAction;
        public event Action ClickableDestroyed;
        public event Action MouseEnter;
        public event Action MouseExit;

        private void Awake()
        {
            // Replaces the serialized collider with whatever Collider sits on this GameObject when
            // the component wakes.
            _collider = GetComponent<Collider>();
            // Copies the inspector priority into the default as well, so a later
            // RestoreDefaultClickPriority returns to this value.
            SetClickPriority(clickPriority);
        }

        private int _defaultClickPriority;

        public virtual void OnReleasedPrimary<T>(T cursor) where T : ICursor
        {
            OnReleasedPrimaryAction?.Invoke(cursor);
        }

        public virtual void OnReleasedSecondary<T>(T cursor) where T : ICursor
        {
            OnReleasedSecondaryAction?.Invoke(cursor);
        }

        /// <summary>
        /// Unity calls this when the pointer enters the collider; IsHovered is set before the
        /// handlers run, so they see the new state.
        /// </summary>
        private void OnMouseEnter()
        {
            IsHovered = true;
            MouseEnter?.Invoke();
        }

        private void OnMouseExit()
        {
            IsHovered = false;
            MouseExit?.Invoke();
        }

        private void OnDestroy()
        {
            ClickableDestroyed?.Invoke();
        }

        internal void AddOnReleasedPrimaryAction(Action<ICursor> onClick)
        {
            OnReleasedPrimaryAction += onClick;
        }

        internal void AddOnReleasedSecondaryAction(Action<ICursor> onClick)
        {
            OnReleasedSecondaryAction += onClick;
        }

        public virtual void ShowInfoPanel()
        {
            // Reuses the primary-release subscribers with the current global cursor, so showing
            // the panel runs the same handlers as a primary release.
            OnReleasedPrimaryAction?.Invoke(CursorsManager.CurrentCursor);
        }

        /// <summary>
        /// Both release actions stay subscribed here; the secondary one has its own clear method,
        /// and the primary one cannot be cleared from outside.
        /// </summary>
        public void ClearEvents()
        {
            ClickableDestroyed = null;
            MouseEnter = null;
            MouseExit = null;
        }

        public void ClearReleasedSecondaryAction()
        {
            OnReleasedSecondaryAction = null;
        }

        public void SetClickPriority(int priority)
        {
            clickPriority = priority;
            _defaultClickPriority = priority;
        }

        /// <summary>
        /// Changes only the active priority; the default stays as last set by SetClickPriority,
        /// ready for RestoreDefaultClickPriority.
        /// </summary>
        public void SetTemporaryClickPriority(int priority)
        {
            clickPriority = priority;
        }

        public void RestoreDefaultClickPriority()
        {
            clickPriority = _defaultClickPriority;
        }
    }
}
