// Stand-in for Unity's Graphic: the base of UI visuals, holding colour, material and raycast flag.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        private Color _color = Color.white;

        protected Graphic()
        {
            RectTransform.Require(this);
        }

        public virtual Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        private static Material _defaultMaterial;
        private Material _material;

        /// <summary>The material set on it, else the default UI material all graphics share.</summary>
        public virtual Material material
        {
            get { return _material != null ? _material : _defaultMaterial ?? (_defaultMaterial = new Material((Shader)null)); }
            set { _material = value; }
        }

        public virtual bool raycastTarget { get; set; } = true;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        public Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetVerticesDirty()
        {
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
