// Stand-in for Unity's UI Image: holds its sprite, fill amount and hit-test threshold.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        private float _fillAmount = 1f;

        public Sprite sprite { get; set; }

        public float fillAmount
        {
            get { return _fillAmount; }
            set { _fillAmount = Mathf.Clamp01(value); }
        }

        public float alphaHitTestMinimumThreshold { get; set; }
    }
}
