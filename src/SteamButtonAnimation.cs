/*
 * Makes a follow button pulse while it is enabled by looping a slight scale-up and a red-to-white
 * background colour fade. Clicking the button opens the game's Steam store page. Both looping
 * sequences are built in OnEnable and torn down by Disable. Disable runs after a click and in
 * OnDisable, and restores the default scale and the white background.
 */
using DG.Tweening;
using TMPro;
using UITools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zenject;

public class SteamButtonAnimation : MonoBehaviour
{
    #region SERIALIZED FIELDS

    [SerializeField]
    private float pulseDuration = 1.5f;

    [SerializeField]
    private float scalePulseMultiplier = 0.05f;

    [SerializeField]
    private GameObject followButtonContainer;

    [SerializeField]
    private EventTriggerComponent followEventTrigger;

    [SerializeField]
    private TextMeshProUGUI steamButtonText;
    
    #endregion

    [Inject]
    private SteamHelper _steamHelper;

    private Image _followBtnBackground;

    private Sequence _scaleSequence;
    private Sequence _pulseSequence;

    private Transform _transform;
    private Vector3 _defaultScale;

    private void Awake()
    {
        _transform = followButtonContainer.transform;
        _defaultScale = _transform.localScale;
        _followBtnBackground = followButtonContainer.GetComponent<Image>();
    }

    private void OnEnable()
    {
        followEventTrigger.OnPointerClickAction += OnButtonClick;

        _scaleSequence = DOTween.Sequence();
        // The target scale is the default plus the multiplier times the default, so 0.05 on a
        // scale of 1 gives 1.05. Each half takes pulseDuration, so one cycle lasts 3 seconds by
        // default.
        _scaleSequence.Append(_transform.transform.DOScale(scalePulseMultiplier * _defaultScale + _defaultScale, pulseDuration));
        _scaleSequence.Append(_transform.transform.DOScale(_defaultScale, pulseDuration));
        // A loop count of -1 repeats the sequence until it is killed.
        _scaleSequence.SetLoops(-1);
        
        _pulseSequence = DOTween.Sequence();
        _pulseSequence.Append(_followBtnBackground.DOColor(Color.red, pulseDuration));
        _pulseSequence.Append(_followBtnBackground.DOColor(Color.white, pulseDuration));
        _pulseSequence.SetLoops(-1);
    }

    private void OnButtonClick(PointerEventData eventData)
    {
        Application.OpenURL("steam://store/" + _steamHelper.SteamAppId);
        Disable();
    }

    private void OnDisable()
    {
        Disable();
        followEventTrigger.OnPointerClickAction -= OnButtonClick;
    }

    private void Disable()
    {
        if (_scaleSequence != null)
        {
            // Kill(true) completes the sequence before killing it, and then the scale is set back
            // explicitly. Nulling the field makes a second Disable call skip this block.
            _scaleSequence.Kill(true);
            _scaleSequence = null;
            _transform.localScale = _defaultScale;
        }

        if (_pulseSequence != null)
        {
            _pulseSequence.Kill(true);
            _pulseSequence = null;
            _followBtnBackground.color = Color.white;
        }
    }
}
