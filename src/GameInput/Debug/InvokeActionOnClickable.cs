/*
 * Debug cursor that runs an action on the clickable under the mouse when it is of type T, and logs
 * a message otherwise. A secondary press returns to the default cursor.
 */
using System;
using UnityEngine;

namespace GameInput.Debug
{
    public class InvokeActionOnClickable<T> : GameCursor where T : IClickable
    {
        private readonly Action<T> _action;

        public InvokeActionOnClickable(Action<T> action)
        {
            _action = action;
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            if (Opencoding.Console.DebugConsole.IsVisible)
            {
                UnityEngine.Debug.LogWarning("You need to close console");
                return;
            }
            
            base.OnReleasedPrimary(holdTime);
            
            // Only the top clickable by priority and distance is tested, so a T behind a
            // higher-ranked clickable of another type is not found.
            if (GetClickableObjectUnderPoint is T clickableObject)
            {
                _action.Invoke(clickableObject);
            }
            else
            {
                UnityEngine.Debug.Log("Select building -_-");
            }
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            CursorsManager.SelectDefaultCursor();
        }
    }
}
