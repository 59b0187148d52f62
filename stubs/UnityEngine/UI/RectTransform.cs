// Stand-in for Unity's RectTransform: a Transform with anchors, pivot and size, whose rect and corners are computed from them.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public enum Edge
        {
            Left = 0,
            Right = 1,
            Top = 2,
            Bottom = 3
        }

        private Vector2 _anchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 _anchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 _pivot = new Vector2(0.5f, 0.5f);
        private Vector2 _sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return _anchorMin; }
            set { KeepAnchoredPosition(() => _anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return _anchorMax; }
            set { KeepAnchoredPosition(() => _anchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return _pivot; }
            set { KeepAnchoredPosition(() => _pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return _sizeDelta; }
            set { KeepAnchoredPosition(() => _sizeDelta = value); }
        }

        /// <summary>
        /// This is derived from the stored localPosition. When the parent's rect changes, the child
        /// keeps its local position and its anchoredPosition shifts. In Unity the anchoredPosition
        /// is kept and the child moves.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get
            {
                var local = localPosition;
                return new Vector2(local.x, local.y) - AnchorReferencePoint();
            }
            set
            {
                var point = AnchorReferencePoint() + value;
                localPosition = new Vector3(point.x, point.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Scale(_sizeDelta, _pivot); }
            set
            {
                var offset = value - offsetMin;
                var position = anchoredPosition;
                _sizeDelta -= offset;
                anchoredPosition = position + Scale(offset, Vector2.one - _pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Scale(_sizeDelta, Vector2.one - _pivot); }
            set
            {
                var offset = value - offsetMax;
                var position = anchoredPosition;
                _sizeDelta += offset;
                anchoredPosition = position + Scale(offset, _pivot);
            }
        }

        public Rect rect
        {
            get
            {
                var size = Scale(ParentRect().size, _anchorMax - _anchorMin) + _sizeDelta;
                return new Rect(-_pivot.x * size.x, -_pivot.y * size.y, size.x, size.y);
            }
        }

        public void GetLocalCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = new Vector3(r.xMin, r.yMin, 0f);
            fourCornersArray[1] = new Vector3(r.xMin, r.yMax, 0f);
            fourCornersArray[2] = new Vector3(r.xMax, r.yMax, 0f);
            fourCornersArray[3] = new Vector3(r.xMax, r.yMin, 0f);
        }

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            GetLocalCorners(fourCornersArray);
            for (int i = 0; i < 4; i++)
            {
                fourCornersArray[i] = TransformPoint(fourCornersArray[i]);
            }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var parentSize = Scale(ParentRect().size, _anchorMax - _anchorMin);
            var delta = _sizeDelta;
            if (axis == Axis.Horizontal)
            {
                delta.x = size - parentSize.x;
            }
            else
            {
                delta.y = size - parentSize.y;
            }
            sizeDelta = delta;
        }

        public void SetInsetAndSizeFromParentEdge(Edge edge, float inset, float size)
        {
            bool end = edge == Edge.Top || edge == Edge.Right;
            float anchor = end ? 1f : 0f;
            var min = _anchorMin;
            var max = _anchorMax;
            var delta = _sizeDelta;
            var position = anchoredPosition;
            if (edge == Edge.Left || edge == Edge.Right)
            {
                min.x = max.x = anchor;
                delta.x = size;
                position.x = end ? -inset - size * (1f - _pivot.x) : inset + size * _pivot.x;
            }
            else
            {
                min.y = max.y = anchor;
                delta.y = size;
                position.y = end ? -inset - size * (1f - _pivot.y) : inset + size * _pivot.y;
            }
            _anchorMin = min;
            _anchorMax = max;
            _sizeDelta = delta;
            anchoredPosition = position;
        }

        // Gives a UI component's object a RectTransform when the component is added, as RequireComponent does.
        internal static void Require(Component component)
        {
            var owner = component.gameObject;
            if (owner != null && owner.transform != null && !(owner.transform is RectTransform))
            {
                owner.AddComponent<RectTransform>();
            }
        }

        /// <summary>
        /// Empty in this stub, unlike Unity, which forces the rect transform's data to be
        /// recalculated. Here rect and corners are computed on each read.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }

        private void KeepAnchoredPosition(System.Action change)
        {
            var position = anchoredPosition;
            change();
            anchoredPosition = position;
        }

        private Rect ParentRect()
        {
            var parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        private Vector2 AnchorReferencePoint()
        {
            var parentRect = ParentRect();
            var anchor = _anchorMin + Scale(_anchorMax - _anchorMin, _pivot);
            return parentRect.position + Scale(parentRect.size, anchor);
        }

        private static Vector2 Scale(Vector2 a, Vector2 b)
        {
            return new Vector2(a.x * b.x, a.y * b.y);
        }
    }
}
