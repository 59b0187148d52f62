/*
 * Debug cursor that passes the world point under the mouse to a callback on every primary release,
 * with no hold-time filter. A secondary press returns to the default cursor.
 */
using System;
using UnityEngine;

namespace GameInput.Debug
{
    public class InstantiateObjectCursor : GameCursor
    {
        private readonly Action<Vector3> _instantiateAction;

        public InstantiateObjectCursor(Action<Vector3> instantiateAction)
        {
            _instantiateAction = instantiateAction;
        }

        public override void OnReleasedPrimary(float holdTime)
        {
            // While the debug console is visible, the release is ignored and a warning is logged.
            if (Opencoding.Console.DebugConsole.IsVisible)
            {
                UnityEngine.Debug.LogWarning("You need to close console");
                return;
            }
            
            base.OnReleasedPrimary(holdTime);
            
            _instantiateAction.Invoke(GetWorldMousePosition());
        }

        public override void OnPressedSecondary()
        {
            base.OnPressedSecondary();
            CursorsManager.SelectDefaultCursor();
        }
    }
}
