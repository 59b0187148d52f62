/*
 * Builds the row of tip directives from InputTipData using pooled objects. Each directive is
 * placed at a running x offset, with a vertical-bar separator between neighbours. The total width
 * then sizes the row, places the left and right borders around it and shifts the parent to centre
 * it. Construct must supply the pools before use, and Clear must run before
 * SetupVisualInputTipData so old pooled objects go back and the offset restarts at 0. The two
 * spawned lists record what Clear has to return to each pool.
 */
using System.Collections.Generic;
using ScriptableObjectScripts.InputTips;
using UnityEngine;
using Zenject;

namespace UI.InputTips
{
  public class VisualInputTipData : MonoBehaviour
  {
    [SerializeField]
    private Transform visualTipDirectivesParent;
    [SerializeField]
    private RectTransform parentObject;
    [SerializeField]
    private RectTransform rectTransform;
    [SerializeField]
    private RectTransform directivesParentRectTransform;
    [SerializeField]
    private RectTransform leftBorder;
    [SerializeField]
    private RectTransform rightBorder;

    private readonly List<VisualTipDirective> _spawnedDirectives = new ();
    private readonly List<UISeparator> _spawnedSeparators = new ();

    private VisualTipDirective.Pool _visualTipDirectivePool;
    private UISeparator.Pool _uiSeparatorPool;   
    /// <summary>
    /// Running x offset during layout. After setup it equals the summed widths of all directives
    /// and separators.
    /// </summary>
    private float _totalWidth;

    public RectTransform RectTransform => rectTransform;
    public float Width => rectTransform.sizeDelta.x;
    
    public void Construct(VisualTipDirective.Pool visualTipDirectivePool,
      UISeparator.Pool uiSeparatorPool)
    {
      _visualTipDirectivePool = visualTipDirectivePool;
      _uiSeparatorPool = uiSeparatorPool;
    }

    public void SetupVisualInputTipData(InputTipData inputTipData)
    {
      for(int i = 0; i < inputTipData.Directives.Count; i++)
      {
        SpawnVisualTipDirective(inputTipData, i);
        
        // Separators go only between directives: three directives get two separators and one
        // directive gets none. An empty list builds nothing and leaves the width at 0.
        if(i != inputTipData.Directives.Count - 1)
        {
          SpawnUISeparator();
        }
      }

      UpdateRectSize();
    }

    public void Clear()
    {
      foreach (VisualTipDirective visualTipDirective in _spawnedDirectives)
      {
        _visualTipDirectivePool.Despawn(visualTipDirective);
      }
      
      foreach (UISeparator separator in _spawnedSeparators)
      {
        _uiSeparatorPool.Despawn(separator);
      }
      
      _spawnedDirectives.Clear();
      _spawnedSeparators.Clear();
      _totalWidth = 0f;
    }
    
    private void SpawnVisualTipDirective(InputTipData inputTipData, int i)
    {
      VisualTipDirective visualTipDirective = _visualTipDirectivePool.Spawn();
      visualTipDirective.SetupDirective(inputTipData.Directives[i]);
      visualTipDirective.transform.SetParent(visualTipDirectivesParent);
      // SetParent keeps world scale by default, so local scale is forced back to 1 to make the
      // pooled object match the row's scale.
      visualTipDirective.transform.localScale = Vector3.one;
      // Placed at the current offset, after which the offset grows by this directive's width. For
      // example, widths 100 and 120 with a separator 10 wide put them at 0, 100 and 110, for a
      // total of 230.
      visualTipDirective.RectTransform.anchoredPosition = new Vector2(_totalWidth, 0f);
      _totalWidth += visualTipDirective.RectTransform.rect.width;
      
      _spawnedDirectives.Add(visualTipDirective);
    }

    private void SpawnUISeparator()
    {
      UISeparator uiSeparator = _uiSeparatorPool.Spawn();
      uiSeparator.SetSeparator(UISeparatorType.VerticalBar);
      uiSeparator.transform.SetParent(visualTipDirectivesParent);
      uiSeparator.transform.localScale = Vector3.one;
      uiSeparator.RectTransform.anchoredPosition = new Vector2(_totalWidth, 0f);
      _totalWidth += uiSeparator.RectTransform.rect.width;
      
      _spawnedSeparators.Add(uiSeparator);
    }
    
    private void UpdateRectSize()
    {
      rectTransform.SetWidthX(_totalWidth);
      directivesParentRectTransform.SetWidthX(_totalWidth);
      leftBorder.anchoredPosition = new Vector2(0f, 0f);
      // The left border sits at 0, the directives follow after its width, and the right border
      // comes after both.
      directivesParentRectTransform.anchoredPosition = new Vector2(leftBorder.rect.width, 0f);
      rightBorder.anchoredPosition = new Vector2(directivesParentRectTransform.rect.width + leftBorder.rect.width, 0f);
      // Shifting the parent left by half the directive width centres the directives on it, not
      // counting the borders. A total of 230 moves it to x -115.
      parentObject.anchoredPosition = new Vector2(-(_totalWidth / 2), 0f);
    }
  }
}
