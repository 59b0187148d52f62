/*
 * Shows and hides a tooltip from mouse events on a world-space collider, raising MouseEnter or
 * MouseExit first. Nothing happens until SetActivteState(true) sets the flag and enables the
 * collider. Entry is ignored while the current cursor stops updating over UI and the object lies
 * inside the map bounds.
 */
using MapOperator.Runtime.Utils.Extensions;
using System;
using UnityEngine;

namespace UI.Tooltips
{
    public class TooltipTriggerNonUI : TooltipTriggerUI
    {
        public event Action MouseEnter;
        public event Action MouseExit;

        [SerializeField]
        protected Collider triggerCollider;

        protected bool activated;

        public virtual void SetActivteState(bool active)
        {
            if (active == activated)
                return;

            activated = active;
            triggerCollider.enabled = active;
        }

		private void OnMouseEnter() 
		{
            if(activated == false)
                return;

			if(GameInput.CursorsManager.CurrentCursor.StopUpdateOverUI())
			{
				if(MapEssentials.Map.Bound.Contains(transform.position.ToVector2XZ()))
				{
					return;
				}
			}
			
            MouseEnter?.Invoke();
            Show();
        }

        private void OnMouseExit() 
        { 
            if(activated == false)
                return;

            MouseExit?.Invoke();
            Hide();
        }
    }
}
