/*
 * Plays a short muzzle flash that shows a sprite and ramps a light up over 0.1 seconds of gameplay
 * time. The light's range scales with the camera zoom. Disabling the object hides both, because
 * Unity stops the coroutine and its cleanup lines would not run.
 */
using System.Collections;
using Cameras;
using Controllers.Time;
using UnityEngine;

public class GunFireEffect : MonoBehaviour
{
    [SerializeField] private Light _light;
    [SerializeField] private SpriteRenderer _spriteRenderer;

    public void StartAnimation()
    {
        // A new shot restarts the flash from zero instead of overlapping a running one.
        StopAllCoroutines();
        // Example: a normalized zoom of 0.5 gives a range of (1 + 0.5) * 20 = 30.
        _light.range = (1 + GameCamera.Active.NormalizedGameZoom()) * 20;
        
        // Unity refuses to start coroutines on inactive objects.
        if (gameObject.activeInHierarchy)
            StartCoroutine(ShotAnimation());
    }

    private void OnDisable()
    {
        _light.enabled = false;
        _spriteRenderer.enabled = false;
    }

    IEnumerator ShotAnimation()
    {
        _spriteRenderer.enabled = true;
        _light.enabled = true;
        _light.intensity = 0;

        float animTime = 0.1f;
        
        // Time advances with gameplay delta rather than frame delta.
        while ((animTime -= TimeController.GameplayDeltaTime) > 0)
        {
            // Intensity rises from 0 toward 100. When 0.05 of the 0.1 seconds remains, it is 100 *
            // (1 - 0.5) = 50.
            _light.intensity = 100 * (1 - animTime / 0.1f);
            yield return null;
        }
        
        _light.enabled = false;
        _spriteRenderer.enabled = false;
    }
}
