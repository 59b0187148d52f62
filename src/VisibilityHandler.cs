/*
 * Raises VisibilityChanged with true or false when Unity reports the required renderer becoming
 * visible to any camera or invisible to all.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class VisibilityHandler : MonoBehaviour
{
    public event Action<bool> VisibilityChanged;

    private void OnBecameVisible()
    {
        VisibilityChanged?.Invoke(true);
    }

    private void OnBecameInvisible()
    {
        VisibilityChanged?.Invoke(false);
    }
}
