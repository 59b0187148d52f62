/*
 * Recolours its label on hover and opens an external link on click, all wired through
 * EventTriggerComponent callbacks.
 */
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UI.MainMenu 
{
  public class JoinDiscordButton : MonoBehaviour
  {
    private const string DiscordJoinLink = "";
    
    [SerializeField] 
    private EventTriggerComponent eventTrigger;
    
    [SerializeField] 
    private TextMeshProUGUI discordButtonText;
    
    [SerializeField] 
    private Color highlightColor;
    private Color _unhighlightColor;

    private void Awake()
    {
      eventTrigger.OnPointerEnterAction += Highlight;
      eventTrigger.OnPointerExitAction += Unhighlight;
      eventTrigger.OnPointerClickAction += OpenDiscord;

      // The resting colour is read from the label as set up in the scene, so Unhighlight restores
      // that colour rather than a configured value.
      _unhighlightColor = discordButtonText.color;
    }
    
    private void OnDestroy()
    {
      // Removes the same handlers added in Awake so the trigger keeps no callbacks into this
      // destroyed component.
      eventTrigger.OnPointerEnterAction -= Highlight;
      eventTrigger.OnPointerExitAction -= Unhighlight;
      eventTrigger.OnPointerClickAction -= OpenDiscord;
    }

    private void Highlight(PointerEventData eventData)
    {
      discordButtonText.color = highlightColor;
    }

    private void Unhighlight(PointerEventData eventData)
    {
      discordButtonText.color = _unhighlightColor;
    }

    private void OpenDiscord(PointerEventData eventData)
    {
      // Resets the label colour before opening the link so it doesn't stay highlighted after the
      // click.
      Unhighlight(eventData);
      Application.OpenURL(DiscordJoinLink);
    }
  }
}
