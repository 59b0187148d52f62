/*
 * Keeps a CanvasScaler matching height on screens at least as wide as the reference aspect ratio
 * and width on narrower ones. Start computes the reference ratio, stores the screen size and
 * matches once. After that, every settings change checks for a new screen size. Each match raises
 * Matched, which listeners such as UIPositionChangeOnRatioMatch use to move their elements. Test
 * does the same match from this object's rect size instead of the screen and pushes the result to
 * the children's Test.
 */
using System;
using Settings;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class UICanvasScaleMatcher : MonoBehaviour
{
    [SerializeField]
    private Vector2 referenceAspectRatio = new Vector2(16, 9);

    private Vector2 _currentScreenSize;
    private CanvasScaler _canvasScaler;
    private float _referenceRatio;

    public event Action Matched;

    public float ReferenceRatio => _referenceRatio;
    public float CurrentRatio => _currentScreenSize.x / _currentScreenSize.y;
    public float ScalerMatch => _canvasScaler.matchWidthOrHeight;
    public Vector2 ReferenceResolution => _canvasScaler.referenceResolution;

    void Awake()
    {
        _canvasScaler = GetComponent<CanvasScaler>();
    }
    void Start()
    {
        // With the default 16×9 this is about 1.778.
        _referenceRatio = referenceAspectRatio.x / referenceAspectRatio.y;
        SettingsApplier.OnSettingsChanged += CheckMatchRatio;
        _currentScreenSize = new Vector2(Screen.width, Screen.height);
        MatchToRatio();
    }

    private void CheckMatchRatio()
    {
        // Only in MatchWidthOrHeight mode is the match value acted on, and only when the screen
        // size differs from the stored one.
        if (_canvasScaler.screenMatchMode != CanvasScaler.ScreenMatchMode.MatchWidthOrHeight) return;
        if (_currentScreenSize.x != Screen.width ||
             _currentScreenSize.y != Screen.height)
        {
            MatchToRatio();
        }
    }

    private void MatchToRatio()
    {
        _currentScreenSize = new Vector2(Screen.width, Screen.height);
        
        // matchWidthOrHeight 1 matches height and 0 matches width. Example: 2560×1080 gives about
        // 2.37 ≥ 1.778, so height; 1280×1024 gives 1.25, so width.
        if (CurrentRatio >= _referenceRatio)
        {
            _canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            _canvasScaler.matchWidthOrHeight = 0;
        }
        Matched?.Invoke();
    }
    private void OnDestroy()
    {
        SettingsApplier.OnSettingsChanged -= CheckMatchRatio;
    }

    void Test()
    {
        _referenceRatio = referenceAspectRatio.x / referenceAspectRatio.y;
        _canvasScaler ??= GetComponent<CanvasScaler>();
        // Uses the canvas rect's own size in place of the screen size for the ratio.
        var sizeDelta = GetComponent<RectTransform>().sizeDelta;
        if (sizeDelta.x/sizeDelta.y >= _referenceRatio)
        {
            _canvasScaler.matchWidthOrHeight = 1;
        }
        else
        {
            _canvasScaler.matchWidthOrHeight = 0;
        }

        var positionChanges = GetComponentsInChildren<UIPositionChangeOnRatioMatch>();
        foreach (var p in positionChanges)
        {
            p.Test(this, sizeDelta.x/sizeDelta.y, ReferenceResolution.x);
        }
    }
}
