/*
 * Drives the visuals of a building button from pointer events. Hovering shows a highlight image
 * and leaving hides it. A click resets the cursor to the default unless a squad cursor is active.
 * Pointer handlers are attached in Awake and removed in OnDestroy. SetActiveState swaps between
 * the main and active images, the hover highlight is suppressed while the active image shows, and
 * SetMaterial changes the main image's material and clears any highlight.
 */
using DecisionPopup;
using GameInput;
using Gameplay.Units;
using Gameplay.Units.Cursors;
using ModestTree;
using TMPro;
using UITools;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingButton : MonoBehaviour
{
    [SerializeField] private EventTriggerComponent eventTriggerComponent;
    [SerializeField] private Image mainImage;
    [SerializeField] private Image onMouseOverImage;
    [SerializeField] private Image activeImage;

    private void Awake()
    {
        eventTriggerComponent.OnPointerEnterAction += OnPointerEnterHandler;
        eventTriggerComponent.OnPointerExitAction += OnPointerExitData;
        eventTriggerComponent.OnPointerClickAction += OnPointerClickHandler;
    }

    private void OnPointerEnterHandler(PointerEventData eventData)
    {
        Highlight();
    }

    private void OnPointerExitData(PointerEventData eventData)
    {
        DisableHighlight();
    }

    public void Highlight()
    {
        // Keeps the hover image from showing over the active state; while active, hovering does
        // nothing.
        if (!activeImage.gameObject.activeSelf)
        {
            onMouseOverImage.gameObject.SetActive(true); 
        }
    }
    
    private void DisableHighlight()
    {
        onMouseOverImage.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        eventTriggerComponent.OnPointerEnterAction -= OnPointerEnterHandler;
        eventTriggerComponent.OnPointerExitAction -= OnPointerExitData;
        eventTriggerComponent.OnPointerClickAction -= OnPointerClickHandler;
    }

    public void SetMaterial(Material newMaterial)
    {
        mainImage.material = newMaterial;
        DisableHighlight();
    }

    public void SetActiveState(bool active)
    {
        activeImage.gameObject.SetActive(active);
        // Main and active images are always opposite. The highlight is cleared either way, so a
        // hover from before the change does not linger.
        mainImage.gameObject.SetActive(!active);
        onMouseOverImage.gameObject.SetActive(false);
    }

    private void OnPointerClickHandler(PointerEventData eventData)
    {
        // A squad cursor is kept; any other cursor is replaced by the default one.
        if (CursorsManager.CurrentCursor is SquadCursor) return;
        CursorsManager.SelectDefaultCursor();
    }
    
}
