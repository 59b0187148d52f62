/*
 * Measures the highest frame rate reached in a start-up window and offers static frame-rate and
 * vsync helpers. Awake subscribes CacheFpsOnInit to the static completion event, clears the
 * completed flag and starts a coroutine that samples fps each frame. When the window ends, the
 * event fires and the handler unsubscribes itself, stores FpsOnInit and sets the flag. The target
 * frame rate can be saved to and read from PlayerPrefs.
 */
using System;
using System.Collections;
using UnityEngine;

public class FpsHandler : MonoBehaviour
{
    /// <summary>
    /// Stays false until the first measurement finishes, and every Awake resets it.
    /// </summary>
    public static bool IsFpsMeasureCompleted;

    public static float CurrentFps => 1f / Time.unscaledDeltaTime;

    private const string FrameRateTargetKey = "FrameRateTarget";

    /// <summary>
    /// The event is static, so any later RunMeasureHighestFps call also raises it for whoever is
    /// still subscribed.
    /// </summary>
    public static event Action<float> OnFpsMeasureCompleted;

    public static float FpsOnInit { get; private set; }

    [SerializeField] private float secToGetFpsOnInit = 3;

    private void Awake()
    {
        OnFpsMeasureCompleted += CacheFpsOnInit;
        IsFpsMeasureCompleted = false;
        RunMeasureHighestFps(secToGetFpsOnInit);
    }

    private void CacheFpsOnInit(float highestFpsOnInit)
    {
        OnFpsMeasureCompleted -= CacheFpsOnInit;
        FpsOnInit = highestFpsOnInit;
        IsFpsMeasureCompleted = true;
    }

    public void RunMeasureHighestFps(float duration)
    {
        StartCoroutine(MeasureHighestFps(duration));
    }

    /// <summary>
    /// Runs the routine to measure the highest FPS within the provided timeframe(sec).
    /// </summary>
    private IEnumerator MeasureHighestFps(float duration)
    {
        float highestFps = 0;
        while (duration > 0)
        {
            if (CurrentFps > highestFps)
                highestFps = CurrentFps;
            // The window counts down in scaled time while fps comes from unscaled time, so
            // time-scale changes stretch or shorten the window.
            duration -= Time.deltaTime;
            yield return null;
        }

        OnFpsMeasureCompleted?.Invoke(highestFps);
    }

    /// <summary>
    /// Sets the target frame rate.
    /// </summary>
    /// <param name="targetFrameRate"></param>
    /// <param name="save">Is this frame rate needs to be saved in player prefs</param>
    public static void SetTargetFrameRate(int targetFrameRate, bool save)
    {
        Application.targetFrameRate = targetFrameRate;

        // Only saved when asked, so the call can apply a rate just for the current session.
        if (save)
        {
            SaveTargetFrameRateInPrefs(targetFrameRate);
        }
    }

    /// <summary>
    /// Falls back to the display refresh rate when no value was saved.
    /// </summary>
    public static int GetTargetFrameRateFromPrefs =>
        PlayerPrefs.GetInt(FrameRateTargetKey, Screen.currentResolution.refreshRate);

    public static void SaveTargetFrameRateInPrefs(int targetFrameRate)
    {
        PlayerPrefs.SetInt(FrameRateTargetKey, targetFrameRate);
    }

    public static void HandleVSyncCount(bool vSyncEnabled)
    {
        if (vSyncEnabled)
        {
            var refreshRate = Screen.currentResolution.refreshRate;
            // 144 Hz gives 144/60 = 2, 240 Hz gives 4, and 120 Hz gives 2. The clamp keeps the
            // count between 2 and 4, and any rate below 120 uses 1.
            if (refreshRate >= 120)
            {
                QualitySettings.vSyncCount = Mathf.Clamp(refreshRate / 60, 2, 4);
            }
            else
            {
                QualitySettings.vSyncCount = 1;
            }
        }
        else
        {
            QualitySettings.vSyncCount = 0;
        }

        Debug.Log($"vSyncCount: {QualitySettings.vSyncCount}");
    }
}
