using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;

public class LoadingDots : MonoBehaviour
{
    [field: SerializeField]
    private List<Transform> dots = null;

    [field: SerializeField]
    private float repeatTime = 1f; // Time before every dot has changed its size

    [field: SerializeField]
    private float changeTime = 0.25f; // Time of size change for one dot

    [field: SerializeField]
    private float scaleFactor = 2f; // How much change sizes

    private bool _isActive = false;

    /// <summary>
    /// The repeat period is stretched so it is never shorter than one dot's change time multiplied
    /// by the number of dots, so one pass ends before the next begins. For example, 5 dots at 0.25
    /// s raise a 1 s period to 1.25 s.
    /// </summary>
    private void Start()
    {
        if (repeatTime < dots.Count * changeTime)
        {
            repeatTime = dots.Count * changeTime; // If sum of changes is bigger that repeat time - items will drift smoothly
        }

        // Set init sate
        SetDotsActiveState(_isActive);
    }

    /// <summary>
    /// Calling this again while already active does nothing, so a second InvokeRepeating loop is
    /// never started.
    /// </summary>
    public void Activate()
    {
        if (!_isActive)
        {
            _isActive = true;

            // Set dots visible
            SetDotsActiveState(_isActive);

            // Start loop of changing
            InvokeRepeating(nameof(StartAnimation), 0, repeatTime);
        }
    }

    public void Deactivate()
    {
        if (_isActive)
        {
            _isActive = false;

            // Stop loop of changing
            CancelInvoke(nameof(StartAnimation));

            // Hide dots
            SetDotsActiveState(_isActive);
        }
    }

    private void StartAnimation()
    {
        for (int i = 0; i < dots.Count; i++)
        {
            int m = i;
            var dot = dots[m];

            // Delay dot change by its increasing position multiplied by change time
            // Which gives effect of making dots scale at some interval
            dot.DOScale(dot.localScale * scaleFactor, changeTime / 2).SetDelay(m * changeTime / 2).SetEase(Ease.OutQuad).OnComplete(() =>
                {
                    // The shrink divides the current scale, so a dot comes back to its size only
                    // if its grow tween ran to completion first.
                    dot.DOScale(dot.localScale / scaleFactor, changeTime / 2).SetEase(Ease.InQuad);
                }
            );
        }
    }

    private void SetDotsActiveState(bool active)
    {
        for (int i = 0; i < dots.Count; i++)
        {
            dots[i].gameObject.SetActive(active);
        }
    }
}
