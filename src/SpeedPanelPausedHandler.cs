/*
 * Shows a paused overlay on the speed panel and pulses its background's alpha while it is visible.
 * Awake builds one endless DOTween sequence that fades the image to pulseMinValue and back to the
 * alpha it had at startup; SetState shows or hides the object and plays or pauses that sequence,
 * and Start applies the current pause state.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class SpeedPanelPausedHandler : MonoBehaviour
{
    [SerializeField] private Image backgorundImage;

    [SerializeField] private float pulseMinValue = 0.25f;
    [SerializeField] private float pulseDuration = 1f;

    private Sequence _pulseSequence;
    private float _defaultAlpha;

    private void Awake()
    {
        CreatePulseSequence();
    }

    private void Start()
    {
        SetState(Controllers.Time.TimeController.IsPaused);
    }

    private void CreatePulseSequence()
    {
        // Captured before any fade so each loop returns to the image's original alpha.
        _defaultAlpha = backgorundImage.color.a;
        _pulseSequence = DOTween.Sequence();
        // A loop count of -1 makes the sequence repeat until it is paused or killed.
        _pulseSequence.SetLoops(-1);
        _pulseSequence.Append(backgorundImage.DOFade(pulseMinValue, pulseDuration));
        _pulseSequence.Append(backgorundImage.DOFade(_defaultAlpha, pulseDuration));
    }
   
    private void OnDestroy()
    {
        // The sequence is killed only when CanDestroyInGameplay returns true.
        if (Core.ExtendedMonoBehavior.CanDestroyInGameplay())
            _pulseSequence?.Kill();
    }

    public void SetState( bool enable)
    {
        gameObject.SetActive(enable);
        
        if (enable)
            StartPulse();
        else
            StopPulse();
    }

    private void StartPulse()
    {
        if (_pulseSequence == null)
            return;

        _pulseSequence.Play();
    }

    private void StopPulse()
    {
        if (_pulseSequence == null)
            return;

        _pulseSequence.Pause();
    }
}
