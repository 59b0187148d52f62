// Stand-in for the UI Extensions UILineRenderer: holds the points of a line drawn on a canvas.
namespace UnityEngine.UI.Extensions
{
    public class UILineRenderer : MaskableGraphic
    {
        private Vector2[] _points = new Vector2[0];

        public Vector2[] Points
        {
            get { return _points; }
            set
            {
                _points = value;
                SetVerticesDirty();
            }
        }
    }
}
