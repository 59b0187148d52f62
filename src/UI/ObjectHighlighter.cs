/*
 * A highlighter that marks its target by activating a chosen GameObject and clears the mark by
 * deactivating it; Init and SetActiveColor do nothing.
 */
using UnityEngine;

namespace UI
{
    public class ObjectHighlighter: UIHighlighter
    {
        #region Fields

        [SerializeField] private GameObject objectToShowHide;

        #endregion
        
        #region Methods
        
        public override void Init() { }

        protected override void Highlight()
        {
            objectToShowHide.SetActive(true);
        }

        public override void UnHighlight()
        {
            objectToShowHide.SetActive(false);
        }

        public override void SetActiveColor(bool active) { }
        
        #endregion
    }
} 
