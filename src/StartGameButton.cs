/*
 * A start button that raises OnStartGameClicked when clicked and forwards pointer enter and exit
 * through assignable callbacks. SetEnabled toggles interactability, tints the listed images and
 * shows or hides the fill image.
 */
using System;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class StartGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [SerializeField]
    private Button button;
    [SerializeField]
    private Image[] images;
    [SerializeField]
    private Image fillImage;
    [SerializeField]
    private Color disabledBtnColor;

    /// <summary>
    /// These are plain public delegate fields, not events, so any caller can replace them,
    /// including all other handlers, by assigning.
    /// </summary>
    public Action<PointerEventData> onPointerEnter;
    public Action<PointerEventData> onPointerExit;

    /// <summary>
    /// Reset runs in the editor when the component is added or reset, filling the button reference
    /// from this object.
    /// </summary>
    void Reset()
    {
        button = GetComponent<Button>();
    }

    private void Start()
    {
        // Hooked in Start, so clicks before Start has run raise nothing.
        button.onClick.AddListener(InvokeOnClicked);
    }
    private void InvokeOnClicked()
    {
        OnStartGameClicked?.Invoke();
    }

    public void SetEnabled(bool value)
    {
        button.interactable = value;
        // White when enabled, disabledBtnColor when disabled; the fill image is hidden while
        // disabled.
        images.ForEach(p => p.color = value? Color.white : disabledBtnColor);
        fillImage.enabled = value;

    }

    public event Action OnStartGameClicked;

    public void OnPointerEnter(PointerEventData eventData)
    {
        onPointerEnter?.Invoke(eventData);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        onPointerExit?.Invoke(eventData);
    }
}
