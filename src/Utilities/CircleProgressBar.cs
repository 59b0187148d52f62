/*
 * Draws a circular fill on a sprite by writing an arc angle into a MaterialPropertyBlock on this
 * renderer, so the shared material itself is not modified. SetProgress turns a 0..1 progress into
 * an angle, and GetProgress converts the angle stored in the block back into progress.
 */
using UnityEngine;

namespace Utilities
{
    public class CircleProgressBar : MonoBehaviour
    {
        [SerializeField]
        private SpriteRenderer _spriteRenderer;

        private MaterialPropertyBlock _materialPropertyBlock;

        private static readonly int Fill = Shader.PropertyToID("_Arc2");

        public SpriteRenderer Renderer => _spriteRenderer;

        private MaterialPropertyBlock MaterialPropertyBlock => _materialPropertyBlock ?? (_materialPropertyBlock = new MaterialPropertyBlock());

        public void SetProgress(float value)
        {
            // Mathf.Lerp clamps value to 0..1, so progress maps to 360..0 degrees; for example,
            // 0.25 gives 270.
            MaterialPropertyBlock.SetFloat(Fill, Mathf.Lerp(360, 0, value));
            _spriteRenderer.SetPropertyBlock(_materialPropertyBlock);
        }

        public float GetProgress()
        {
            // This inverts the mapping from the stored angle, for example (360 - 270) / 360 =
            // 0.25.
            return (360 -  MaterialPropertyBlock.GetFloat(Fill)) / 360;
        }

        private void OnValidate()
        {
            // In the editor, this replaces the serialized reference with the SpriteRenderer on
            // this same GameObject.
            _spriteRenderer = GetComponent<SpriteRenderer>();
        }
    }
}
