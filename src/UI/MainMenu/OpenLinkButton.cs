/*
 * Link button driven by EventTriggerComponent. Hover switches the label between two configured
 * colours, and a click opens the configured URL. Unhighlight and OpenLink are open to subclasses,
 * which can replace what a click does.
 */
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.MainMenu
{
  public class OpenLinkButton : MonoBehaviour
  {
    [SerializeField] 
    private EventTriggerComponent eventTrigger;

    [SerializeField] 
    private TextMeshProUGUI buttonText;
    
    [SerializeField] 
    private Color highlightColor;
    [SerializeField] 
    private Color unhighlightColor;
    
    [SerializeField] 
    private string linkURLText;

    private void Awake()
    {
      eventTrigger.OnPointerEnterAction += Highlight;
      eventTrigger.OnPointerExitAction += Unhighlight;
      eventTrigger.OnPointerClickAction += OpenLink;
    }

    private void Highlight(PointerEventData eventData)
    {
      buttonText.color = highlightColor;
    }

    /// <summary>
    /// Protected so a subclass's OpenLink can reset the label colour itself.
    /// </summary>
    protected void Unhighlight(PointerEventData eventData)
    {
      buttonText.color = unhighlightColor;
    }

    protected virtual void OpenLink(PointerEventData obj)
    {
      Application.OpenURL(linkURLText);
    }
  }
}
