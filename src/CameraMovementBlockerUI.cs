/*
 * Keeps the active game camera from zooming, moving or rotating while the pointer is over this UI
 * element, according to three inspector flags. Pointer enter adds blocks tagged PointerOverUi, and
 * pointer exit removes blocks with the same reason. The keyboard flag covers both movement and
 * rotation. The camera is read from GameCamera.Active once in Awake, so it must exist by then, and
 * a later change of active camera is not followed.
 */
using Cameras;
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraMovementBlockerUI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Each flag picks which camera input is blocked on hover; with all of them false the component
    /// does nothing.
    /// </summary>
    [SerializeField] 
    private bool disableZoomOnPointerHover;
    
    [SerializeField] 
    private bool disableMovementKeyboardOnPointerHover;

    [SerializeField] 
    private bool disableMovementMouseOnPointerHover;

    private GameCamera _gameCamera;
    
    private void Awake()
    {
        _gameCamera = GameCamera.Active;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (disableZoomOnPointerHover)
        {
            _gameCamera.BlockCameraZoomMovement(GameCameraInput.BlockReason.PointerOverUi);
        }
        
        if (disableMovementKeyboardOnPointerHover)
        {
            _gameCamera.BlockCameraInputMovementKeyboard(GameCameraInput.BlockReason.PointerOverUi);
            _gameCamera.BlockCameraInputRotateKeyboard(GameCameraInput.BlockReason.PointerOverUi);
        }
        
        if (disableMovementMouseOnPointerHover)
        {
            _gameCamera.BlockCameraInputMovementMouse(GameCameraInput.BlockReason.PointerOverUi);
        }
    }
    
    public void OnPointerExit(PointerEventData eventData)
    {
        if (disableZoomOnPointerHover)
        {
            _gameCamera.UnblockCameraZoomMovement(GameCameraInput.BlockReason.PointerOverUi);
        }
        
        if (disableMovementKeyboardOnPointerHover)
        {
            _gameCamera.UnblockCameraInputMovementKeyboard(GameCameraInput.BlockReason.PointerOverUi);
            _gameCamera.UnblockCameraInputRotateKeyboard(GameCameraInput.BlockReason.PointerOverUi);
        }
        
        if (disableMovementMouseOnPointerHover)
        {
            _gameCamera.UnblockCameraInputMovementMouse(GameCameraInput.BlockReason.PointerOverUi);
        }
    }

    /// <summary>
    /// Releases the same blocks when the element is disabled, which can happen while the pointer is
    /// still over it. It uses the unblock overloads that take no reason.
    /// </summary>
    private void OnDisable()
    {
        if (disableZoomOnPointerHover)
        {
            _gameCamera.UnblockCameraZoomMovement();
        }
        
        if (disableMovementKeyboardOnPointerHover)
        {
            _gameCamera.UnblockCameraInputMovementKeyboard();
            _gameCamera.UnblockCameraInputRotateKeyboard();
        }
        
        if (disableMovementMouseOnPointerHover)
        {
            _gameCamera.UnblockCameraInputMovementMouse();
        }
    }
}
