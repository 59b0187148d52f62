/*
 * Raises ActionOnClick whenever Unity reports a mouse press on this object's collider.
 */
using System;
using UnityEngine;

public class ColliderClicker : MonoBehaviour
{
    public event Action ActionOnClick;

    private void OnMouseDown()
    {
        ActionOnClick?.Invoke();
    }
}
