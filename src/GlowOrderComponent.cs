/*
 * Controls a glow on one mesh renderer by writing the glow color and intensity into a
 * MaterialPropertyBlock and reapplying the block after each write. Init has to run first, because
 * every other method uses the block and renderer it stores. The glow can be switched fully on,
 * switched off, or faded: a fade sets a faint white color and starts a coroutine that lowers the
 * intensity from 1 to 0 over FADE_TIME seconds.
 */
using UnityEngine;

public class GlowOrderComponent : MonoBehaviour
{
    private const float FADE_TIME = 1f;

    /// <summary>
    /// Holds the running fade so that a new Fade or EnableGlow can stop it before writing. Left
    /// running, it would keep overwriting the intensity.
    /// </summary>
    private Coroutine _fadeCoroutine = null;

    private MaterialPropertyBlock _materialPropertyBlock;
    private MeshRenderer _meshRenderer;

    private static readonly int GlowIntensity = Shader.PropertyToID("_GlowIntensity");
    private static readonly int GlowColor = Shader.PropertyToID("_GlowColor");

    /// <summary>
    /// Initialize component
    /// </summary>
    /// <param name="materialPropertyBlock">Material property block</param>
    /// <param name="meshRenderer">Mesh renderer</param>
    public void Init(MaterialPropertyBlock materialPropertyBlock, MeshRenderer meshRenderer)
    {
        _materialPropertyBlock = materialPropertyBlock;
        _meshRenderer = meshRenderer;
    }

    /// <summary>
    /// Fades glow
    /// </summary>
    public void Fade()
    {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
        }

        _materialPropertyBlock.SetColor(GlowColor, new Color(1, 1, 1, 0.1f));
        _meshRenderer.SetPropertyBlock(_materialPropertyBlock);

        _fadeCoroutine = StartCoroutine(FadeGlow());
    }

    /// <summary>
    /// Enable and apply glow
    /// </summary>
    public void EnableGlow(Color newColor)
    {
        if (_fadeCoroutine != null)
        {
            StopCoroutine(_fadeCoroutine);
            _fadeCoroutine = null;
        }

        _materialPropertyBlock.SetColor(GlowColor, newColor);
        _materialPropertyBlock.SetFloat(GlowIntensity, 1);
        _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
    }

    /// <summary>
    /// Disable glow
    /// </summary>
    public void DisableGlow()
    {
        _materialPropertyBlock.SetFloat(GlowIntensity, 0);
        _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
    }

    private System.Collections.IEnumerator FadeGlow()
    {
        float timeElapsed = 0.0f;

        // Intensity falls linearly with elapsed time, so at 0.5 s it is 0.5. Frame steps rarely
        // land exactly on FADE_TIME, so the loop can end above zero; the lines after the loop set
        // zero explicitly.
        while (timeElapsed < FADE_TIME)
        {
            _materialPropertyBlock.SetFloat(GlowIntensity, Mathf.Lerp(1, 0, timeElapsed / FADE_TIME));
            _meshRenderer.SetPropertyBlock(_materialPropertyBlock);

            timeElapsed += Time.deltaTime;
            yield return null;
        }

        _materialPropertyBlock.SetFloat(GlowIntensity, 0);
        _meshRenderer.SetPropertyBlock(_materialPropertyBlock);
    }
}
