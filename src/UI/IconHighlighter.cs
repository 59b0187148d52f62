/*
 * Highlights an icon by swapping its Image material to highlightMaterial, and restores the
 * material captured in Init on unhighlight. SetWorking(false) freezes whichever material is
 * showing at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using UITools;

namespace UI
{
  public class IconHighlighter : UIHighlighter
  {
    #region Fields

    [SerializeField] protected Image image;
    [SerializeField] protected Material highlightMaterial;
    
    private Material _basicMaterial;
    private bool _hasInited;
    private bool _isWorking;

    #endregion

    #region UnityMethods

    protected override void Awake()
    {
      base.Awake();
      // Awake turns the highlighter back on, overriding any earlier SetWorking(false).
      _isWorking = true;
      if(!_hasInited)
        Init();
    }
    #endregion

    #region UIHighlighterMethods
    public override void Init()
    {
      // Init must run while the image still has its normal material; otherwise the highlight
      // material would be stored as the one to restore.
      _basicMaterial = image.material;
    }

    public void SetWorking(bool isWorking)
    {
      _isWorking = isWorking;
    }
    
    protected override void Highlight()
    {
      // While not working, highlight calls leave the material as it is.
      if (_isWorking == false)
        return;
      
      image.material = highlightMaterial;
    }

    public override void UnHighlight()
    {
      if (_isWorking == false)
        return;
      
      image.material = _basicMaterial;
    }

    /// <summary>
    /// Empty: this highlighter shows state only through the material swap.
    /// </summary>
    public override void SetActiveColor(bool active)
    {
    }
    #endregion
  }
}
