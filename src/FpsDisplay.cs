/*
 * Shows the frame rate on an overlay canvas that survives scene loads, and refreshes the label
 * every refreshTime seconds. Awake builds the strings 0 to 3000 once, so Update can set the text
 * without allocating. The static Fps is updated every frame for other code to read.
 */
using System;
using TMPro;
using UnityEngine;
using Utilities.Extensions;

[RequireComponent(typeof(Canvas), typeof(TextMeshProUGUI))]
public class FPSDisplay : MonoBehaviour
{
    public static int Fps { get; private set; }

    [SerializeField] private float refreshTime = 0.25f;
    private TextMeshProUGUI fpsLabel;
    private readonly int pcMaxFps;
    private readonly int mobileMaxFps;
    private float refreshTimer;
    private string[] fpsTab;

    #region ZeroGarbage

    /// <summary>
    /// Runs before Unity applies serialized values, so the first period uses the field initializer,
    /// not an inspector-set refreshTime.
    /// </summary>
    public FPSDisplay()
    {
        AssignRefreshTime();
        mobileMaxFps = 100;
        pcMaxFps = 3000;
    }

    private void AssignRefreshTime()
    {
        refreshTimer = refreshTime;
    }

    #endregion

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        AdjustUI();
        SetFrameRate();
    }

    private void SetFrameRate()
    {
        var maxFps = pcMaxFps;
        // Inclusive of pcMaxFps, so the table holds 3001 entries and is indexed by the integer
        // fps.
        fpsTab = new string[maxFps + 1];
        for (int i = 0; i < fpsTab.Length; i++)
        {
            fpsTab[i] = i.ToString();
        }
    }

    private void AdjustUI()
    {
        fpsLabel = GetComponent<TextMeshProUGUI>();
        fpsLabel.alignment = TextAlignmentOptions.BottomLeft;

        var canvas = GetComponent<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        canvas.SortOnTop();
    }

    private void Update()
    {
        var dt = Time.unscaledDeltaTime;
        // With dt 0.016, Fps is 62 after the cast truncates.
        Fps = (int) (1f / dt);
        // The timer counts down by dt, and the label changes only once it goes negative, after
        // which it is reset.
        if ((refreshTimer -= dt) >= 0)
            return;

        try
        {
            fpsLabel.text = fpsTab[Fps];
        }
        catch (Exception)
        {
            // Logs the fps that could not be looked up before rethrowing.
            Debug.LogError(Fps);
            throw;
        }

        AssignRefreshTime();
    }
}
