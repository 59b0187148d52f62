/*
 * Keeps one keyboard controller per concrete type and, as a Zenject tickable, runs only the active
 * controller's KeyboardUpdate each frame. Controllers register and unregister themselves.
 * Switching records the outgoing controller so it can be restored, and removals fall back to a
 * built-in empty controller.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Zenject;

namespace GameInput
{
    [UsedImplicitly]
    public class KeyboardControllersManager : ITickable
    {
        /// <summary>
        /// Keyed by concrete type, so a lookup by generic type parameter finds exactly one
        /// instance.
        /// </summary>
        private readonly Dictionary<Type, KeyboardControllerBase> _keyboards = new();
        
        private readonly KeyboardControllerBase _emptyKeyboardControllerBase;
        private KeyboardControllerBase _activeKeyboardController;
        private KeyboardControllerBase _previousKeyboardController;

        public KeyboardControllersManager()
        {
            // The field initializer for _keyboards has already run, so the empty controller's
            // self-registration during its construction succeeds.
            _emptyKeyboardControllerBase = new EmptyKeyboardController(this);
            _previousKeyboardController = _emptyKeyboardControllerBase;
            _activeKeyboardController = _emptyKeyboardControllerBase;
        }
        
        public void AddKeyboard(KeyboardControllerBase keyboardController)
        {
            _keyboards.Add(keyboardController.GetType(), keyboardController);
        }

        public void RemoveKeyboard(KeyboardControllerBase keyboardController)
        {
            _keyboards.Remove(keyboardController.GetType());
            Validate();
        }

        /// <summary>
        /// Throws KeyNotFoundException when no controller of that type is registered.
        /// </summary>
        public void SetKeyboardController<TKeyboard>() where TKeyboard : KeyboardControllerBase
        {
            _previousKeyboardController = _activeKeyboardController;
            _activeKeyboardController = _keyboards[typeof(TKeyboard)];
        }
        /// <summary>
        /// Leaves _previousKeyboardController unchanged, so a second call does not swap back.
        /// </summary>
        public void SetPreviousKeyboardController()
        {
            if (_keyboards.ContainsKey(_previousKeyboardController.GetType()))
            {
                _activeKeyboardController = _previousKeyboardController;
            }
            else
            {
                _activeKeyboardController = _emptyKeyboardControllerBase;
            }
        }

        /// <summary>
        /// Called after every removal, so neither reference is left pointing at a type that is no
        /// longer registered.
        /// </summary>
        private void Validate()
        {
            if (!_keyboards.ContainsKey(_activeKeyboardController.GetType()))
            {
                _activeKeyboardController = _emptyKeyboardControllerBase;
            }

            if (!_keyboards.ContainsKey(_previousKeyboardController.GetType()))
            {
                _previousKeyboardController = _emptyKeyboardControllerBase;
            }
        }

        public void Tick()
        {
            _activeKeyboardController?.KeyboardUpdate();
        }
    }
}
