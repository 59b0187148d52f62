/*
 * Shows one input tip at a time: ShowInputTip rebuilds the VisualInputTipData layout from the
 * given data and then runs a glow animation. Zenject calls Construct first to hand the pools to
 * VisualInputTipData, so it has to run before any tip is shown. The glow Sequence is shared state,
 * and ResetGlowSequence runs before each StartGlowSequence: it kills the old sequence, zeroes the
 * glow alpha and returns the tip to the start marker. Hiding only deactivates the tip object and
 * keeps the current data, so ShowCurrentInputTip can reveal the same tip again.
 */
using DG.Tweening;
using ScriptableObjectScripts.InputTips;
using UITools;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace UI.InputTips
{
  public class InputTipsCanvas : HiddenUIObject
  {
    [SerializeField]
    private VisualInputTipData visualInputTipData;
    [SerializeField]
    private Image glowImage;
    [SerializeField]
    private RectTransform startPosition;
    [SerializeField]
    private RectTransform finishPosition;

    /// <summary>
    /// Last tip passed to ShowInputTip. It stays null until the first one, and while it is null the
    /// show and hide methods skip toggling the tip object.
    /// </summary>
    private InputTipData _currInputTipData;
    private Sequence _glowSequence;
    /// <summary>
    /// Divisor that turns the tip width into the glow scale factor. For example, a tip 950 wide
    /// gives a ratio of 0.5.
    /// </summary>
    private const float WidthRatio = 1900f;
    private float _currRatio;


    [Inject]
    public void Construct(VisualTipDirective.Pool visualTipDirectivePool, 
      UISeparator.Pool uiSeparatorPool)
    {
      visualInputTipData.Construct(visualTipDirectivePool, uiSeparatorPool);
      ResetGlowSequence();
    }

    public void ShowInputTip(InputTipData inputTipData, bool uiBlocked)
    {
      // Stops and resets any running glow before the pooled elements are swapped out from under
      // it.
      HideCurrentInputTip();

      _currInputTipData = inputTipData;
      // Clear despawns the old directives and separators and zeroes the running width, so the new
      // layout starts again at x 0.
      visualInputTipData.Clear();
      visualInputTipData.SetupVisualInputTipData(inputTipData);
      ResetGlowSequence();
      StartGlowSequence();
      
      ShowCurrentInputTip();
    }

    public void ShowCurrentInputTip(bool shouldBeFast = false)
    {
      if (_currInputTipData != null)
      {
        visualInputTipData.gameObject.SetActive(true);
      }

      ResetGlowSequence();
      StartGlowSequence();
    }

    public void HideCurrentInputTip(bool shouldBeFast = false)
    {
      if (_currInputTipData != null)
      {
        visualInputTipData.gameObject.SetActive(false);
      }

      if (_glowSequence != null)
      {
        ResetGlowSequence();
      }
    }

    private void ResetGlowSequence()
    {
      if (_glowSequence != null)
      {
        _glowSequence.Kill();
        _glowSequence = null;
      }

      // Alpha goes to 0 so a killed sequence doesn't leave the glow half visible.
      Color color = glowImage.color;
      color.a = 0f;
      glowImage.color = color;
      if (_currInputTipData != null)
      {
        // Puts the tip back on the start marker so the next slide to the finish marker always
        // begins from the same place.
        visualInputTipData.RectTransform.position = startPosition.position;
      }
    }

    private void StartGlowSequence()
    {
      // Glow size follows the tip width. With Width 950 the ratio is 0.5, so the glow pulses
      // between scale 0.25 and 0.3.
      _currRatio = visualInputTipData.Width / WidthRatio;
      glowImage.transform.localScale = Vector3.one * (0.5f * _currRatio);
      visualInputTipData.RectTransform.position = startPosition.position;
      // Timeline: seven 0.75 s scale steps alternate between 0.6×ratio and 0.5×ratio and end
      // enlarged at 5.25 s. The fade-in runs from 0 to 0.75 s up to alpha 0.5 and the fade-out
      // from 2.5 to 3.25 s, so the last scale steps play while the glow is invisible.
      _glowSequence = DOTween.Sequence();
      _glowSequence.Append(glowImage.transform.DOScale(0.6f * _currRatio, 0.75f)).Append(
        glowImage.transform.DOScale(0.5f * _currRatio, 0.75f));
      _glowSequence.Append(glowImage.transform.DOScale(0.6f * _currRatio, 0.75f)).Append(
        glowImage.transform.DOScale(0.5f * _currRatio, 0.75f));
      _glowSequence.Append(glowImage.transform.DOScale(0.6f * _currRatio, 0.75f)).Append(
        glowImage.transform.DOScale(0.5f * _currRatio, 0.75f));
      _glowSequence.Append(glowImage.transform.DOScale(0.6f * _currRatio, 0.75f));
      // Insert places these tweens at absolute times, running alongside the appended scale chain
      // rather than after it. The tip slides to the finish marker's Y during the first 0.25 s.
      _glowSequence.Insert(0f, glowImage.DOFade(0.5f, 0.75f));
      _glowSequence.Insert(2.5f, glowImage.DOFade(0f, 0.75f));
      _glowSequence.Insert(0f, visualInputTipData.RectTransform.DOMoveY(finishPosition.position.y, 0.25f));
    }
  }
}
