/*
 * Caches the required Collider so that Enable and Disable switch this component and its collider
 * together, and whenever the component is disabled, including through Disable, OnDisableInvoker
 * receives that collider.
 */
using System;
using UnityEngine;

namespace Utilities.Physic
{
    [RequireComponent(typeof(Collider))]
    public class DynamicTriggerInvoker : MonoBehaviour
    {
        private Collider _collider;
        public event Action<Collider> OnDisableInvoker;
        public Collider Collider => _collider;

        private void Awake()
        {
            _collider = GetComponent<Collider>();
        }

        private void OnDisable()
        {
            OnDisableInvoker?.Invoke(_collider);
        }

        public void Enable()
        {
            enabled = true;
            _collider.enabled = true;
        }

        public void Disable()
        {
            enabled = false;
            _collider.enabled = false;
        }
    
        /// <summary>
        /// Caching here too fills _collider in the editor, where Awake has not run.
        /// </summary>
        private void OnValidate()
        {
            _collider = GetComponent<Collider>();
        }
    }
}
