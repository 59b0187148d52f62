/*
 * Marks an object that a distance pointer can track and reports whether its pointer should show.
 * The reported value is true only while the object's renderer is out of every camera's view and
 * State is true. Becoming visible or invisible also overwrites State with the same value.
 */
using System;
using UnityEngine;

namespace UI.DistancePointer
{
    public class PointerAim : MonoBehaviour
    {
        [SerializeField] private DistancePointerType distancePointerType;

        public event Action<bool> OnStateChanged;
        public bool State { get; private set; }
        public DistancePointerType DistancePointerType => distancePointerType;
        public string Id { get; private set; }

        private bool _visible;

        private void OnBecameVisible()
        {
            SetVisibleState(false);
        } 
    
        private void OnBecameInvisible()
        {
            SetVisibleState(true);
        }
        
        private void SetVisibleState(bool value)
        {
            _visible = value;
            SetState(value);
        }

        public void SetState(bool value)
        {
            State = value;
            OnStateChanged?.Invoke(_visible && State);
        }

        public void SetId(string id)
        {
            Id = id;
        }
    }
}
