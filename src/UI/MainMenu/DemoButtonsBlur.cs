/*
 * Pulses the glow's scale forever in a looping DOTween sequence. It grows from its starting scale
 * to multiplier times that scale over half the pulse duration, then shrinks back over the other
 * half. With the defaults 2 and 3, it doubles in 1.5 s and returns in 1.5 s.
 */
using DG.Tweening;
using UnityEngine;

namespace UI.MainMenu 
{
  public class DemoButtonsBlur : MonoBehaviour
  {
    [SerializeField] 
    private RectTransform redGlow;
    [SerializeField] 
    private float glowPulseScaleMultiplier = 2f;
    [SerializeField]
    private float pulseDuration = 3f;
    
    private Sequence _glowSequence;
    
    
    private void Start() 
    {
      _glowSequence = DOTween.Sequence();
      Vector3 originalTextScale = redGlow.transform.localScale;
      _glowSequence.Append(redGlow.transform.DOScale(originalTextScale * glowPulseScaleMultiplier, pulseDuration / 2f));
      _glowSequence.Append(redGlow.transform.DOScale(originalTextScale, pulseDuration / 2f));
      _glowSequence.SetLoops(-1);
    }
    
    private void OnDestroy() 
    {
      // The sequence loops without end, so it has to be killed here or it would keep tweening a
      // destroyed transform.
      _glowSequence?.Kill();
    }
  }
}
