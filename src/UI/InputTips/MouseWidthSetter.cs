/*
 * Lays out a mouse input tip horizontally and sizes its container to match. Each method handles
 * one variant: the extra icon, if there is one, goes at x 0 and the mouse icon right after it.
 * mainRect's width is then set from the icon widths. The regular variant shows just the mouse at x
 * 0.
 */
using UnityEngine;

namespace UI.InputTips
{
  public class MouseWidthSetter : MonoBehaviour
  {
    [SerializeField]
    private RectTransform mainRect;
    [SerializeField]
    private RectTransform mouseRect;
    [SerializeField]
    private RectTransform placeManyRect;
    [SerializeField]
    private RectTransform selectAreaRect;
    [SerializeField]
    private RectTransform arrowsRect;

    public void SetRegularMouseWidth()
    {
      mouseRect.anchoredPosition = Vector2.zero;
      mainRect.SetWidthX(mouseRect.rect.width);
    }

    public void SetPlaceManyWidth()
    {
      placeManyRect.anchoredPosition = Vector2.zero;
      // For example, a place-many icon 40 wide puts the mouse at x 40, and with a mouse 30 wide
      // the container becomes 70 wide.
      mouseRect.anchoredPosition = new Vector2(placeManyRect.rect.width, 0f);
      mainRect.SetWidthX(placeManyRect.rect.width + mouseRect.rect.width);
    }

    public void SetSelectAreaWidth()
    {
      selectAreaRect.anchoredPosition = Vector2.zero;
      mouseRect.anchoredPosition = new Vector2(selectAreaRect.rect.width, 0f);
      mainRect.SetWidthX(selectAreaRect.rect.width + mouseRect.rect.width);
    }
    
    public void SetArrowsWidth()
    {
      arrowsRect.anchoredPosition = Vector2.zero;
      mouseRect.anchoredPosition = new Vector2(arrowsRect.rect.width, 0f);
      mainRect.SetWidthX(arrowsRect.rect.width + arrowsRect.rect.width + mouseRect.rect.width);
    }
  }
}
