/*
 * Animates a dialogue cloud whose content and pointer triangle move separately. Showing fades the
 * images and text in from transparent and slides content and triangle to local zero. Hiding fades
 * them out and moves each back to the position recorded in OnAwake. OnCloudStartShow fires at the
 * start of a show, and OnCloudFinishHide fires when the content's return move completes. Pause and
 * unpause act on all tweens of the same targets.
 */
using DG.Tweening;
using UnityEngine;
using TMPro;

using TransmissionSystem.UI;
using UnityEngine.UI;

public class DialogueCloudAnimatorSeparated : DialogueCloudAnimator
{
    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform triangle;
    [SerializeField] private TextMeshProUGUI cloudText;
    [SerializeField] private Image triangleImage;
    [SerializeField] private Image outlineImage;
    [SerializeField] private Image backgroundImage;

    private Color _transparentBlackColor;
    private Color _transparentGreenColor;

    private Vector3 _contentStartPosition;
    private Vector3 _triangleStartPosition;

    private const float StartFadeTime = 0.5f;
    private const float StartContentMoveTime = 0.6f;
    private const float StartTriangleMoveTime = 0.3f;
    private const float EndFadeTime = 0.25f;
    private const float EndContentMoveTime = 0.6f;
    private const float EndTriangleMoveTime = 0.1f;
    
    protected override void OnAwake()
    {
        // Both colors have alpha zero, so Reset leaves every element invisible and the DOFade
        // calls in PlayShowAnim animate alpha from zero up to one.
        _transparentBlackColor = new Color(0, 0, 0, 0);
        _transparentGreenColor = new Color(0.2901961f, 0.9882353f, 0.61960787f, 0);

        // Read before anything moves, so the authored layout becomes the hidden pose that
        // PlayHideAnim returns to.
        _contentStartPosition = content.localPosition;
        _triangleStartPosition = triangle.localPosition;

        Reset();
    }

    public override void PauseAnimation()
    {
        triangleImage.DOPause();
        triangleImage.DOPause();
        outlineImage.DOPause();
        backgroundImage.DOPause();
        cloudText.DOPause();
        content.DOPause();
        triangle.DOPause();
    }

    public override void UnpauseAnimation()
    {
        triangleImage.DOPlay();
        triangleImage.DOPlay();
        outlineImage.DOPlay();
        backgroundImage.DOPlay();
        cloudText.DOPlay();
        content.DOPlay();
        triangle.DOPlay();
    }

    public override void Reset()
    {
        // Reset only deactivates content and clears colors; it does not move content or triangle
        // back to their start positions.
        content.gameObject.SetActive(false);
        backgroundImage.color = _transparentBlackColor;
        triangleImage.color = _transparentGreenColor;
        outlineImage.color = _transparentGreenColor;
        cloudText.color = _transparentGreenColor;
    }

    public override void PlayShowAnim()
    {
        OnCloudStartShow?.Invoke();
     
        // Kills running fades and moves so a hide still in progress cannot fight the new show.
        triangleImage.DOKill();
        outlineImage.DOKill();
        backgroundImage.DOKill();
        cloudText.DOKill();
        content.DOKill();
        triangle.DOKill();
        
        // Content must be active before the tweens start, because Reset deactivates it.
        content.gameObject.SetActive(true);
        
        triangleImage.DOFade(1f, StartFadeTime);
        outlineImage.DOFade(1f, StartFadeTime);
        backgroundImage.DOFade(1f, StartFadeTime);
        cloudText.DOFade(1f, StartFadeTime);
        // Both transforms end at local zero. With move times of 0.6 for content and 0.3 for the
        // triangle, the triangle arrives halfway through the content move.
        content.DOLocalMove(new Vector3(0, 0, 0), StartContentMoveTime);
        triangle.DOLocalMove(new Vector3(0, 0, 0), StartTriangleMoveTime);
    }

    public override void PlayHideAnim()
    {
        triangleImage.DOKill();
        outlineImage.DOKill();
        backgroundImage.DOKill();
        cloudText.DOKill();
        
        triangleImage.DOFade(0f, EndFadeTime);
        outlineImage.DOFade(0f, EndFadeTime);
        backgroundImage.DOFade(0f, EndFadeTime);
        cloudText.DOFade(0f, EndFadeTime);
        
        triangle.DOLocalMove(_triangleStartPosition, EndTriangleMoveTime);
        // OnCloudFinishHide waits for the content move (0.6 s), the longest hide tween; fades take
        // 0.25 s and the triangle 0.1 s. Because PlayShowAnim kills the content tween, a show
        // started mid-hide means this callback does not fire.
        content.DOLocalMove(_contentStartPosition, EndContentMoveTime).OnComplete(() =>
        {
            OnCloudFinishHide?.Invoke();
        });
    }
}
