/*
 * Component holding a localization key string and references to two button container objects, with
 * an empty Start.
 */
using UnityEngine;

namespace UI.MainMenu 
{
  public class FollowOnSteamButton : MonoBehaviour
  {
    private readonly string followLocalizeId = "steam.button.followFull";
    
    [SerializeField] 
    private GameObject followButtonContainer;
    [SerializeField] 
    private GameObject followFullButtonContainer;
    
    private void Start() 
    {
    }
  }
}
