/*
 * Relays mouse enter and exit on this object's collider as the PointerEntered and PointerExited
 * events. It also exposes the BoxCollider fetched in Awake.
 */
using System;
using UnityEngine;

public class PoisExpandTrigger : MonoBehaviour
{
    public event Action PointerEntered;
    public event Action PointerExited;

    public BoxCollider BoxCollider { get; private set; }
    
    private void Awake()
    {
        BoxCollider = GetComponent<BoxCollider>();
    }
    
    private void OnMouseEnter() => PointerEntered?.Invoke();

    private void OnMouseExit() => PointerExited?.Invoke();
}
