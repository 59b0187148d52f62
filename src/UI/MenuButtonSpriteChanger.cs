/*
 * Swaps the sprite of the `BaseButtonUI` on the same GameObject as the pointer enters, leaves or
 * presses it, taking the three sprites from `spriteChangeData`. It subscribes to the button's
 * pointer events in `Awake` and unsubscribes in `OnDestroy`. No pointer-up handler exists, so the
 * clicked sprite stays until the pointer leaves or enters again.
 */
using UITools;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// `RequireComponent` makes Unity add a `BaseButtonUI` if one is missing, so the `GetComponent`
    /// call in `Awake` finds one.
    /// </summary>
    [RequireComponent(typeof(BaseButtonUI))]
    public class MenuButtonSpriteChanger : MonoBehaviour
    {
        [SerializeField]
        private ButtonSpriteChangeData spriteChangeData;

        private BaseButtonUI _menuButton;

        private void Awake()
        {
            _menuButton = GetComponent<BaseButtonUI>();
            _menuButton.PointerEnter += OnPointerEnter;
            _menuButton.PointerExit += OnPointerExit;
            _menuButton.PointerDown += OnPointerDown;
        }

        private void OnPointerEnter()
        {
            _menuButton.SetSprite(spriteChangeData.PointerEnter);
        }

        private void OnPointerExit()
        {
            _menuButton.SetSprite(spriteChangeData.Normal);
        }

        private void OnPointerDown()
        {
            _menuButton.SetSprite(spriteChangeData.Clicked);
        }

        private void OnDestroy()
        {
            _menuButton.PointerEnter -= OnPointerEnter;
            _menuButton.PointerExit -= OnPointerExit;
            _menuButton.PointerDown -= OnPointerDown;
        }
    }
}
