using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace UI.MainMenu
{
  public class SteamOpenLinkButton : OpenLinkButton
  {
    [Inject]
    private SteamHelper _steamHelper;

    /// <summary>
    /// Resets the colour first, since a pointer exit may not arrive after the store opens.
    /// </summary>
    protected override void OpenLink(PointerEventData eventData)
    {
      Unhighlight(eventData);
      Application.OpenURL("steam://store/" + _steamHelper.SteamAppId);
    }
  }
}
