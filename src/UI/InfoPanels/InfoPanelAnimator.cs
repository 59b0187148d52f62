/*
 * Fades an info panel's canvas group from transparent to opaque, or back, over 0.35 seconds,
 * resetting alpha first.
 */
using DG.Tweening;
using UnityEngine;

namespace UI.InfoPanels
{
   public class InfoPanelAnimator : MonoBehaviour
   {
      [SerializeField]
      private CanvasGroup mainCanvasGroup;

      public void MakeShowAnim()
      {
         mainCanvasGroup.alpha = 0;
         mainCanvasGroup.DOFade(1f, 0.35f);
      }

      public void MakeHideAnim()
      {
         mainCanvasGroup.alpha = 1;
         mainCanvasGroup.DOFade(0f, 0.35f);
      }
   }
}
