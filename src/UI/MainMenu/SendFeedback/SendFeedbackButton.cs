/*
 * Feedback button with three states driven by DOTween fades. ResetButton makes it fully
 * transparent and unclickable; ActivateButton fades it in to the resting alpha and only then
 * accepts input; HideButton disables it and fades it out. While active, hover moves it between a
 * resting look and a highlighted look, set by gradient alpha and arrow x position. The owner
 * learns of pointer exits and clicks through the two Action fields. The alpha settings are 0–255
 * integers divided by 255 before fading.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UI.MainMenu.SendFeedback
{
  public class SendFeedbackButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
  {
    [SerializeField]
    private Image gradientImage;
    [SerializeField]
    private Button gradientButton;

    [SerializeField] 
    private int fadeAlpha;
    [SerializeField]
    private int highlightAlpha;

    [SerializeField] 
    private TextMeshProUGUI sendFeedbackText;
    [SerializeField]
    private Image arrowImage;

    [SerializeField]
    private float showButtonTime;
    [SerializeField]
    private float hideButtonTime;
    [SerializeField] 
    private float highlightTransitionTime;

    /// <summary>
    /// True after HighlightButton and false after FadeButton. SendFeedbackElement reads it to pause
    /// its timer while the button is highlighted.
    /// </summary>
    public bool IsHighlighted { get; private set; }
    
    public Action OnPointerExited;
    public Action OnButtonClicked;

    /// <summary>
    /// Tracked apart from highlighting so a pointer that entered before activation can still be
    /// handled once the button activates.
    /// </summary>
    private bool _isPointerEnter;
    private bool _isActivated;

    private const float HighlightXArrowValue = 0f;
    private const float FadeXArrowValue = -25f;


    private void Awake()
    {
      gradientButton.onClick.AddListener(() => OnButtonClicked?.Invoke());
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
      _isPointerEnter = true;

      if (_isActivated)
      {
        HighlightButton();
      }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
      _isPointerEnter = false;

      if (_isActivated)
      {
        OnPointerExited?.Invoke();
        FadeButton();
      }
    }

    private void Update()
    {
      // Catches a pointer that was already over the button when activation finished, because
      // OnPointerEnter then ran while inactive and did not highlight.
      if (_isPointerEnter && _isActivated && !IsHighlighted)
      {
        HighlightButton();
      }
    }

    public void ActivateButton()
    {
      // For example, fadeAlpha 128 fades to about 0.5. The button is enabled only when the text
      // fade completes, so clicks are ignored during the fade-in.
      gradientImage.DOFade(fadeAlpha / 255f, showButtonTime);
      arrowImage.DOFade(fadeAlpha / 255f, showButtonTime);
      sendFeedbackText.DOFade(fadeAlpha / 255f, showButtonTime).OnComplete(() =>
      {
        _isActivated = true;
        gradientButton.enabled = true;
      });
    }

    public void HideButton(Action onComplete)
    {
      // Deactivated first so hover events during the fade-out neither highlight the button nor
      // fire OnPointerExited.
      _isActivated = false;
      gradientButton.enabled = false;
      gradientImage.DOFade(0f, hideButtonTime);
      arrowImage.DOFade(0f, hideButtonTime);
      sendFeedbackText.DOFade(0f, hideButtonTime).OnComplete(onComplete.Invoke);
    }

    public void ResetButton()
    {
      gradientButton.enabled = false;

      Color color = new Color(1f, 1f, 1f, 0f);
      gradientImage.color = color;
      arrowImage.color = color;
      sendFeedbackText.color = color;
    }

    private void HighlightButton()
    {
      IsHighlighted = true;
      // Kills the gradient's running fade so an earlier tween doesn't fight the new target alpha.
      gradientImage.DOKill();
      gradientImage.DOFade(highlightAlpha / 255f, highlightTransitionTime);

      arrowImage.DOKill();
      arrowImage.rectTransform.DOLocalMoveX(HighlightXArrowValue, highlightTransitionTime);
    }

    private void FadeButton()
    {
      IsHighlighted = false;
      gradientImage.DOKill();
      gradientImage.DOFade(fadeAlpha / 255f, highlightTransitionTime);
      
      arrowImage.DOKill();
      arrowImage.rectTransform.DOLocalMoveX(FadeXArrowValue, highlightTransitionTime);
    }
  }
}
