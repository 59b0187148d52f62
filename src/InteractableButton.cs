/*
 * Turns pointer events from an EventTriggerComponent into selection and highlight state. Awake
 * subscribes the click, enter and exit handlers, and OnDestroy removes them. A click while
 * interactable raises OnClicked, then selects an unselected button, or unselects a selected one
 * when unselecting is allowed. Select and UnSelect toggle the selected-state object and raise
 * their events, and hovering toggles the highlight object. Subclasses can override each step.
 */
using System;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A selectable UI button driven by its EventTriggerComponent: a click selects it, or unselects it
/// when unselecting is allowed; hovering highlights it.
/// </summary>
public class InteractableButton : MonoBehaviour
{
    /// <summary>
    /// Looked up on this object in Awake when left unassigned; if none is found, no pointer input
    /// reaches the button.
    /// </summary>
    [SerializeField] protected EventTriggerComponent eventTriggerComponent;
    [SerializeField] private string id;
    [SerializeField] private bool allowUnselecting = true;
    [SerializeField] private Image buttonIcon;
    [SerializeField] private GameObject selectedState;
    [SerializeField] private GameObject highlightState;

    public event Action OnClicked;
    public event Action OnSelect;
    public event Action OnUnselect;
    public event Action<bool> OnInteractableStateChanged;

    public string Id => id;
    public EventTriggerComponent EventTriggerComponent => eventTriggerComponent;
    public bool AllowUnselecting => allowUnselecting;
    public bool Selected { get; private set; }
    /// <summary>
    /// Starts true, so a button responds to clicks until SetInteractableState(false) is called.
    /// </summary>
    public bool Interactable { get; private set; } = true;

    protected virtual void Awake()
    {
        if (eventTriggerComponent == null)
        {
            eventTriggerComponent = GetComponent<EventTriggerComponent>();
        }

        if (eventTriggerComponent != null)
        {
            eventTriggerComponent.OnPointerClickAction += OnPointerClickHandler;
            eventTriggerComponent.OnPointerEnterAction += OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction += OnPointerExitHandler;
        }
    }

    protected virtual void OnDestroy()
    {
        if (eventTriggerComponent != null)
        {
            eventTriggerComponent.OnPointerClickAction -= OnPointerClickHandler;
            eventTriggerComponent.OnPointerEnterAction -= OnPointerEnterHandler;
            eventTriggerComponent.OnPointerExitAction -= OnPointerExitHandler;
        }
    }

    public virtual void SetInteractableState(bool state)
    {
        Interactable = state;
        if (eventTriggerComponent != null)
        {
            // Clicks are also refused through the Interactable check in OnPointerClickHandler.
            eventTriggerComponent.enabled = state;
        }

        OnInteractableStateChanged?.Invoke(state);
    }

    public void SetId(string newId)
    {
        id = newId;
    }

    public void SetButtonIcon(Sprite icon, Color color)
    {
        if (buttonIcon != null)
        {
            buttonIcon.sprite = icon;
            buttonIcon.color = color;
        }
    }

    protected virtual void OnPointerClickHandler(PointerEventData eventData)
    {
        if (!Interactable)
        {
            return;
        }

        // OnClicked fires before the selection changes, so listeners still see the earlier
        // Selected value.
        OnClicked?.Invoke();
        if (!Selected)
        {
            Select();
        }
        else if (allowUnselecting)
        {
            // With unselecting off, clicking a selected button does nothing beyond raising
            // OnClicked.
            UnSelect();
        }
    }

    /// <summary>
    /// Select and UnSelect do not check the current state, so calling them directly raises their
    /// events again.
    /// </summary>
    internal virtual void Select()
    {
        Selected = true;
        SetActive(selectedState, true);
        OnSelect?.Invoke();
    }

    internal virtual void UnSelect()
    {
        Selected = false;
        SetActive(selectedState, false);
        OnUnselect?.Invoke();
    }

    protected virtual void Highlight()
    {
        SetActive(highlightState, true);
    }

    protected virtual void UnHighlight()
    {
        SetActive(highlightState, false);
    }

    private void OnPointerEnterHandler(PointerEventData eventData)
    {
        Highlight();
    }

    private void OnPointerExitHandler(PointerEventData eventData)
    {
        UnHighlight();
    }

    /// <summary>
    /// Null state objects are skipped, so a button can lack a selected or highlight visual.
    /// </summary>
    private static void SetActive(GameObject state, bool active)
    {
        if (state != null)
        {
            state.SetActive(active);
        }
    }
}
