/*
 * Raises OnDropdownClose whenever a DropdownCloser other than the referenced template closer
 * reports its own destruction.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace UI
{
    public class DropdownCloseHandler : MonoBehaviour
    {
        [SerializeField] private DropdownCloser templateCloser;
        
        public event Action OnDropdownClose;

        public void HandleDropdownClosed(DropdownCloser closer)
        {
            // Destruction of the template closer itself raises nothing.
            if (closer != templateCloser)
            {
                OnDropdownClose?.Invoke();
            }
        }
    }
}
