/*
 * Tracks the end of a path and redraws the path as a UI line each frame. The line's points are the
 * world line renderer's positions, converted to grid space and made relative to the marker's own
 * offset.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

namespace Expedition.Markers
{
    public class PathLineMarker : DefaultMarker
    {
        [SerializeField]
        private RectTransform line;

        [SerializeField]
        private Vector3 worldUp;

        public PathMarkerData Data { get; private set; }

        [SerializeField]
        private UILineRenderer _uiLineRenderer;

        public override Marker Init(MarkerData data)
        {
            base.Init(data);
            Data = data as PathMarkerData;
            transform.SetSiblingIndex(0);
            transform.localRotation = Quaternion.identity;
            return this;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();
            Offset = ExpeditionGrid.WorldPositionToGridPosition(Data.Target.position);
            LineRenderer lineRend = Data.PathLine.lineRender;
            // A new array sized to the renderer's current point count is allocated each frame, so
            // a shortened path leaves no stale points behind.
            _uiLineRenderer.Points = new Vector2[lineRend.positionCount];
            for (var i = 0; i < lineRend.positionCount; i++)
            {
                // Subtracting Offset makes each point relative to the marker: grid (10,5) with
                // offset (8,5) becomes (2,0).
                _uiLineRenderer.Points[i] = ExpeditionGrid.WorldPositionToGridPosition(lineRend.GetPosition(i)) - Offset;
            }
        }
    }
}
