/*
 * Pooled separator element that shows one of several child graphics, chosen by type. It takes on
 * that child's size, so layout code reading its rect sees the width of the chosen graphic.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace UI.InputTips
{
  public class UISeparator : MonoBehaviour, IPoolable
  {
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private List<SeparatorRect> separators;

    public RectTransform RectTransform => rectTransform;

    public void OnSpawned()
    {
    }

    public void OnDespawned()
    {
    }

    /// <summary>
    /// Activates each entry whose Id matches and hides the rest, and the root copies the matching
    /// child's sizeDelta. With duplicate Ids the last match decides the size. With no match every
    /// child is hidden and the size stays as it was.
    /// </summary>
    public void SetSeparator(UISeparatorType uiSeparatorType)
    {
      foreach (SeparatorRect separatorRect in separators)
      {
        if (separatorRect.Id == uiSeparatorType)
        {
          separatorRect.RectTransform.gameObject.SetActive(true);
          rectTransform.sizeDelta = separatorRect.RectTransform.sizeDelta;
        }
        else
        {
          separatorRect.RectTransform.gameObject.SetActive(false);
        }
      }
    }

    [System.Serializable]
    private class SeparatorRect
    {
      public UISeparatorType Id;
      public RectTransform RectTransform;
    }
    
    /// <summary>
    /// Zenject memory pool for this component. VisualInputTipData spawns and despawns its
    /// separators through it.
    /// </summary>
    public class Pool : MonoPoolableMemoryPool<UISeparator>
    {
    }
  }
}
