/*
 * Turns a tower's lifecycle into static events. On each state change reported by the tower's state
 * machine while the structure is completed, it raises OnCreateAntenna. When the structure is
 * destroyed, it raises OnRemoveAntenna. Both events carry the Tower on the same GameObject.
 */
using System;
using UnityEngine;

namespace Gameplay.Rebuilding.Towers
{
    public class Antenna : MonoBehaviour
    {
        public static event Action<Tower> OnCreateAntenna;
        public static event Action<Tower> OnRemoveAntenna;
        private Tower _tower;
        
        private void Awake()
        {
            // A Tower component must be on the same GameObject, because Awake subscribes to it
            // right away.
            _tower = GetComponent<Tower>();
            _tower.StateMachine.OnStateChanged += OnStateChanged;
            _tower.OnStructureDestroyed += OnStructureDestroyed;
        }
        
        private void OnDestroy()
        {
            _tower.StateMachine.OnStateChanged -= OnStateChanged;
        }

        private void OnStateChanged(Structure structure)
        {
            if (structure.StateMachine.IsCompleted)
            {
                OnCreateAntenna?.Invoke(_tower);
            }
        }

        private void OnStructureDestroyed(Structure structure, DestroyReason reason)
        {
            OnRemoveAntenna?.Invoke(_tower);
        }
    }
}
