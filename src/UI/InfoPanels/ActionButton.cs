/*
 * Lets other code swap the sprite shown on a button's assigned Image.
 */
using UnityEngine;
using UnityEngine.UI;

namespace UI.InfoPanels
{
   public class ActionButton : MonoBehaviour
   {
      [SerializeField]
      private Image buttonImage;

      public void SetButtonSprite(Sprite newSprite) => buttonImage.sprite = newSprite;
   }
}
