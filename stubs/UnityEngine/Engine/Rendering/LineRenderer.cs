// Stand-in for Unity's LineRenderer: holds its points, colours and width.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        private Vector3[] _positions = new Vector3[0];

        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public float widthMultiplier { get; set; } = 1f;

        public int positionCount
        {
            get => _positions.Length;
            set => System.Array.Resize(ref _positions, Mathf.Max(0, value));
        }

        public void SetPosition(int index, Vector3 position) => _positions[index] = position;

        public Vector3 GetPosition(int index) => _positions[index];

        public void SetPositions(Vector3[] positions)
        {
            System.Array.Copy(positions, _positions, Mathf.Min(positions.Length, _positions.Length));
        }
    }
}
