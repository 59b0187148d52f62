/*
 * Plays a glitch video overlay and then fades its image toward a partial alpha. The first Play
 * starts the video and builds a sequence that waits fadeDelay seconds, calls onFadeStart, then
 * fades. A Play while the video is already running skips the delay, resets the image to opaque
 * white and fades again immediately with the repeat ease. Stop halts the video, hides the image,
 * restores full color and kills the sequence.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class TransmissionGlitchAnimation : MonoBehaviour
{
    [SerializeField] private bool useArtImageGlitch = true;
    /// <summary>
    /// Target alpha of the fade; the default 0.1 leaves the glitch faintly visible rather than
    /// gone.
    /// </summary>
    [SerializeField, Range(0, 1)] private float fadeToAlpha = 0.1f;
    [SerializeField] private float fadeDelay = 2;
    [SerializeField] private float fadeDuration = 2;
    [SerializeField] private Ease fadeEaseMode = Ease.OutCubic;
    [SerializeField] private Ease fadeRepeatEaseMode = Ease.OutCubic;
    [SerializeField] private GlitchEffect glitchEffect;

    private Sequence _animationSequence;

    public bool UseArtImageGlitch => useArtImageGlitch;

    public void Play(System.Action onFadeStart = null)
    {
        if (glitchEffect.IsPlaying)
        {
            onFadeStart?.Invoke();
            glitchEffect.Image.color = Color.white;
            TweenFadeImage(fadeRepeatEaseMode);
        }
        else
        {
            glitchEffect.Play();
            glitchEffect.SetActiveState(true);
            IntializeSequence(onFadeStart);
        }
    }

    public void Stop()
    {
        glitchEffect.Stop();
        glitchEffect.SetActiveState(false);
        glitchEffect.Image.color = Color.white;
        // Kills the sequence built by the first Play, including its pending delay, callback and
        // fade.
        _animationSequence.Kill();
    }

    private void IntializeSequence(System.Action onFadeStart)
    {
        _animationSequence = DOTween.Sequence();
        _animationSequence.AppendInterval(fadeDelay);
        _animationSequence.AppendCallback(() =>
        {
            onFadeStart?.Invoke();
        });
        _animationSequence.Append(TweenFadeImage(fadeEaseMode));
    }
    
    private Tween TweenFadeImage(Ease ease) 
        => glitchEffect.Image.DOFade(fadeToAlpha, fadeDuration).SetEase(ease);
}
