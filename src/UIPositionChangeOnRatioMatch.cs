/*
 * Moves a UI element horizontally when its UICanvasScaleMatcher reports a screen wider than the
 * reference ratio. The default position is captured in Start and is either scaled or restored on
 * each Matched event.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPositionChangeOnRatioMatch : MonoBehaviour
{
    [SerializeField]
    private UICanvasScaleMatcher _canvasScaleMatch;

    private RectTransform _rectTransform;
    private Vector2 _defaultPosition;

    private bool _hasScaleMatcherRef => _canvasScaleMatch != null;

    void Awake()
    {
        _rectTransform = GetComponent<RectTransform>();
    }
    private void Start()
    {
        // Captured once in Start, so every later adjustment is computed from this same base and
        // does not build up.
        _defaultPosition = _rectTransform.anchoredPosition;
        if(_hasScaleMatcherRef)
        {
            _canvasScaleMatch.Matched += OnScaleMatched;
        }
    }

    private void OnScaleMatched()
    {
        // Both conditions must hold. Example: ratio 1.778, screen 2560×1080 (about 2.37) and
        // reference width 1920 < 2560, so an x of 100 becomes about 177.8; otherwise the default
        // is restored.
        if (_canvasScaleMatch.ReferenceRatio < _canvasScaleMatch.CurrentRatio && _canvasScaleMatch.ReferenceResolution.x < Screen.width)
        {
            _rectTransform.anchoredPosition = new Vector2(_defaultPosition.x * _canvasScaleMatch.ReferenceRatio, _defaultPosition.y);
        }
        else
        {
            _rectTransform.anchoredPosition = _defaultPosition;
        }
    }

    private void OnDestroy()
    {
        if(_hasScaleMatcherRef)
        {
            _canvasScaleMatch.Matched -= OnScaleMatched;
        }
    }

    public void Test(UICanvasScaleMatcher uICanvasScaleMatcher, float currentRatio, float width)
    {
        var rectTransform = GetComponent<RectTransform>();
        // Unlike OnScaleMatched, this starts from the current position and scales by the given
        // ratio, so each call applies to the already-moved position.
        var position = rectTransform.anchoredPosition;
        if (uICanvasScaleMatcher.ReferenceRatio < currentRatio && width < Screen.width)
        {
            rectTransform.anchoredPosition = new Vector2(position.x * currentRatio, position.y);
        }
        else
        {
            rectTransform.anchoredPosition = position;
        }
    }
}
