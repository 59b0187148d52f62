/*
 * Plays a radio pulse with DOTween: the station icon grows 1.2x in 0.3 s and shrinks back in 0.2
 * s, the first ring grows 1.7x in 0.3 s then fades over 0.4 s, and the second ring does the same
 * after a 0.2 s delay. Awake caches the starting scales so every pulse begins from the same state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace TransmissionSystem.UI
{
public class RadioButtonAnimator : MonoBehaviour
{
    [SerializeField] private Image stationIconImage;
    [SerializeField] private Image firstRingImage;
    [SerializeField] private Image secondRingImage;

    private const float StationScaleValue = 1.2f;
    private const float StationScaleUpTime = 0.3f;
    private const float StationScaleDownTime = 0.2f;

    private const float RingScaleValue = 1.7f;
    private const float RingUpTime = 0.3f;
    private const float RingFadeTime = 0.4f;
    private const float SecondRingInterval = 0.2f;
    
    private Color _ringStartColor;
    private Vector3 _stationIconStartScale;
    private Vector3 _firstRingStartScale;
    private Vector3 _secondRingStartScale;

    private void Awake()
    {
        _stationIconStartScale = stationIconImage.rectTransform.localScale;
        _firstRingStartScale = firstRingImage.rectTransform.localScale;
        _secondRingStartScale = secondRingImage.rectTransform.localScale;
        // Fixed start color, reapplied on every pulse so each fade begins at the same alpha.
        _ringStartColor = new Color(0.2901961f, 0.9882353f, 0.61960787f, 0.13725491f);
    }

    public void PlayPulseAnim()
    {
        // Rings are reset first because the previous pulse left them scaled up and faded out.
        firstRingImage.rectTransform.localScale = _firstRingStartScale;
        secondRingImage.rectTransform.localScale = _secondRingStartScale;
        firstRingImage.color = _ringStartColor;
        secondRingImage.color = _ringStartColor;

        stationIconImage.rectTransform.DOScale(StationScaleValue * _stationIconStartScale, StationScaleUpTime)
            .OnComplete(() =>
            {
                stationIconImage.rectTransform.DOScale(_stationIconStartScale, StationScaleDownTime);
            });

        firstRingImage.rectTransform.DOScale(RingScaleValue * _firstRingStartScale, RingUpTime)
            .OnComplete(() => { firstRingImage.DOFade(0, RingFadeTime); });

        // The sequence delays the second ring by 0.2 s so it trails the first; it finishes after
        // 0.2 + 0.3 + 0.4 = 0.9 s.
        var ringSecondEffectSequence = DOTween.Sequence();
        ringSecondEffectSequence.AppendInterval(SecondRingInterval);
        ringSecondEffectSequence.Append(
            secondRingImage.rectTransform.DOScale(RingScaleValue * _firstRingStartScale, RingUpTime));
        ringSecondEffectSequence.Append(secondRingImage.DOFade(0, RingFadeTime));
    }
}
}
