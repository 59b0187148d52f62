/*
 * Animates a mission panel: content slides between a hidden x of -700 and 0, and a star icon and
 * time bar fade in and out with a scale pop on the icons. Init must run first. It hides everything
 * and records the icons' start scales, which ShowPanel and HidePanel scale against; before Init
 * those scales are zero vectors. HidePanel reports completion through its callback once the
 * slide-out finishes.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Missions 
{
  public class MissionPanelAnimator : MonoBehaviour
  {
    private const float HideContentXValue = -700f;

    [SerializeField] 
    private float hideShowContentTime = 0.8f;
    [SerializeField]
    private RectTransform content;
    [SerializeField]
    private Transform iconContentParent;
    [SerializeField]
    private Image starIconImage;
    [SerializeField]
    private Image backgroundIconImage;
    [SerializeField]
    private Image timeBarImage;
    private readonly Color _transparentColor = new (1f, 1f, 1f, 0f);

    private Vector3 _iconContentParentStartScale;
    private Vector3 _starStartScale;


    public void Init()
    {
      content.localPosition = new Vector3(HideContentXValue, content.localPosition.y, content.localPosition.z);
      starIconImage.color = _transparentColor;
      timeBarImage.color = _transparentColor;

      _iconContentParentStartScale = iconContentParent.transform.localScale;
      _starStartScale = starIconImage.transform.localScale;
    }

    public void ShowPanel()
    {
      // Restores the start scales because HidePanel leaves both icons at 1.3×.
      iconContentParent.transform.localScale = _iconContentParentStartScale;
      starIconImage.transform.localScale = _starStartScale;
      content.DOLocalMoveX(0, hideShowContentTime).OnComplete(ShowStarIcon);
    }

    private void ShowStarIcon() 
    {
      // Pop: each icon grows to 1.3× over 0.4 s and then shrinks back over 0.4 s. The star and
      // time bar fade in over the same first 0.4 s.
      iconContentParent.transform.DOScale(_iconContentParentStartScale * 1.3f, .4f).OnComplete(() =>
      {
        iconContentParent.transform.DOScale(_iconContentParentStartScale, .4f);
      });
      
      starIconImage.transform.DOScale(_starStartScale * 1.3f, .4f).OnComplete(() =>
      {
        starIconImage.transform.DOScale(_starStartScale, .4f);
      });

      starIconImage.DOFade(1f, 0.4f);
      timeBarImage.DOFade(1f, 0.4f);
    }

    public void HidePanel(Action onHidden)
    {
      starIconImage.DOFade(0f, 0.4f);
      timeBarImage.DOFade(0f, 0.4f);
      starIconImage.transform.DOScale(_starStartScale * 1.3f, .4f);
      // The slide-out waits for this 0.4 s scale-up, so with the default 0.8 s slide the callback
      // fires about 1.2 s after the call.
      iconContentParent.transform.DOScale(_iconContentParentStartScale * 1.3f, .4f).OnComplete(() =>
      {
        content.DOLocalMoveX(HideContentXValue, hideShowContentTime).OnComplete(()=>
        {
          onHidden?.Invoke();
        });
      });
    }
  }
}
