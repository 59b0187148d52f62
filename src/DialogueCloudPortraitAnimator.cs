/*
 * Animates a portrait dialogue cloud by fading a canvas group and sliding the rect vertically
 * between two anchored Y positions. A camera-blocking area is enabled during show and disabled as
 * hide begins. OnAwake snaps to the hidden pose at once with a zero-length tween and alpha zero.
 * OnCloudFinishHide fires when the fade-out completes after 0.25 s, even though the slide back
 * takes 0.6 s.
 */
using TransmissionSystem.UI;
using DG.Tweening;
using UnityEngine;

public class DialogueCloudPortraitAnimator : DialogueCloudAnimator
{
   [SerializeField] private CanvasGroup canvasGroup;
   [SerializeField] private float startShowingYPos;
   [SerializeField] private float endShowingYPos;
   [SerializeField] private UI.BlockCameraArea blockArea;
   
   private RectTransform _rectTransform;

   private const float StartFadeTime = 0.5f;
   private const float StartPosTime = 0.6f;
   private const float EndFadeTime = 0.25f;
   
   protected override void OnAwake()
   {
      _rectTransform = GetComponent<RectTransform>();
      _rectTransform.DOAnchorPosY(startShowingYPos, 0);
      canvasGroup.alpha = 0;
      blockArea.gameObject.SetActive(false);
   }

   public override void PauseAnimation()
   {
      canvasGroup.DOPause();
      _rectTransform.DOPause();
   }

   public override void UnpauseAnimation()
   {
      canvasGroup.DOPlay();
      _rectTransform.DOPlay();
   }

   /// <summary>
   /// Left empty; the hidden state is set in OnAwake and by PlayHideAnim instead.
   /// </summary>
   public override void Reset()
   {
   }
    
   public override void PlayShowAnim()
   {
      OnCloudStartShow?.Invoke();
      
      canvasGroup.DOKill();
      canvasGroup.DOFade(1f, StartFadeTime);
      _rectTransform.DOAnchorPosY(endShowingYPos, StartPosTime);
      blockArea.gameObject.SetActive(true);
   }

   public override void PlayHideAnim()
   {
       canvasGroup.DOKill();
       canvasGroup.DOFade(0, EndFadeTime).OnComplete(() =>
       {
           OnCloudFinishHide?.Invoke();
       });
       _rectTransform.DOAnchorPosY(startShowingYPos, StartPosTime);
       blockArea.gameObject.SetActive(false);
   }
}
