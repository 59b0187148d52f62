/*
 * Registers a primary-release callback on a clickable component. When the cursor manager reports a
 * primary double click, it consumes that double click and makes the active game camera follow the
 * target transform.
 */
using Cameras;
using GameInput;
using GameInput.Interfaces;
using UnityEngine;

public class DoubleClickFollowTargetHandler : MonoBehaviour
{
    [SerializeField] private Transform _targetTransform;
    [SerializeField] private ClickableMonoBehaviour _clickableMonoBehaviour;

    private void Start()
    {
        _clickableMonoBehaviour.AddOnReleasedPrimaryAction(OnClick);
    }

    private void OnClick(ICursor cursor)
    {
        if (CursorsManager.DoubleClickedPrimary)
        {
           OnDoubleClick();
        }
    }

    private void OnDoubleClick()
    {
        // The double click is marked consumed before the camera switches to following the target.
        CursorsManager.ConsumeDoubleClick();
        GameCamera.Active.FollowObject(_targetTransform);
    }

    private void OnValidate()
    {
        
    }
}
