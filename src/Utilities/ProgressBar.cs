/*
 * Sets a linear fill on a sprite through the shader's _Fill property. It uses a
 * MaterialPropertyBlock on this renderer, so other renderers that share the material keep their
 * own fill. The value is passed through unscaled.
 */
using UnityEngine;

namespace Utilities
{
   public class ProgressBar : MonoBehaviour
   {
      [SerializeField]
      private SpriteRenderer _spriteRenderer;

      private MaterialPropertyBlock _materialPropertyBlock;

      private static readonly int Fill = Shader.PropertyToID("_Fill");

      public SpriteRenderer Renderer => _spriteRenderer;

      private void Awake()
      {
         _materialPropertyBlock = new MaterialPropertyBlock();
      }

      public void SetProgress(float value)
      {
         // SetProgress can be called before Awake has run, for example on an inactive object, so
         // the block may still be missing here.
         if(_materialPropertyBlock == null)
         {
            _materialPropertyBlock = new MaterialPropertyBlock();
         }
         
         _materialPropertyBlock.SetFloat(Fill, value);
         _spriteRenderer.SetPropertyBlock(_materialPropertyBlock);
      }

      public float GetProgress()
      {
         // This returns the last value written to the block by SetProgress, not a value read back
         // from the renderer.
         return _materialPropertyBlock.GetFloat(Fill);
      }

      private void OnValidate()
      {
         // In the editor, this replaces the serialized reference with the SpriteRenderer on this
         // GameObject.
         _spriteRenderer = GetComponent<SpriteRenderer>();
      }
   }
}
