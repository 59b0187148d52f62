// Stand-in for A* Pathfinding's PathInterpolator: walks a distance along a polyline and reports the point reached.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding.Util
{
    public class PathInterpolator
    {
        private readonly List<Vector3> _path = new List<Vector3>();
        private readonly List<float> _distances = new List<float>();
        private int _version;

        public Cursor start => new Cursor(this);

        public void SetPath(List<Vector3> path)
        {
            _version++;
            _path.Clear();
            _distances.Clear();
            float total = 0f;
            for (int i = 0; i < path.Count; i++)
            {
                if (i > 0)
                {
                    total += (path[i] - path[i - 1]).magnitude;
                }

                _path.Add(path[i]);
                _distances.Add(total);
            }
        }

        public struct Cursor
        {
            private readonly PathInterpolator _interpolator;
            private readonly int _version;
            private float _distance;

            internal Cursor(PathInterpolator interpolator)
            {
                _interpolator = interpolator;
                _version = interpolator._version;
                _distance = 0f;
            }

            public bool valid => _interpolator != null && _interpolator._version == _version && _interpolator._path.Count > 0;

            private float Total => _interpolator._distances[_interpolator._distances.Count - 1];

            public float distance
            {
                get => _distance;
                set => _distance = Mathf.Clamp(value, 0f, Total);
            }

            public float remainingDistance
            {
                get => Total - _distance;
                set => distance = Total - value;
            }

            public Vector3 endPoint => _interpolator._path[_interpolator._path.Count - 1];

            public Vector3 position
            {
                get
                {
                    int i = SegmentIndex;
                    if (i + 1 >= _interpolator._path.Count)
                    {
                        return endPoint;
                    }

                    float length = _interpolator._distances[i + 1] - _interpolator._distances[i];
                    float t = length > 0f ? (_distance - _interpolator._distances[i]) / length : 1f;
                    return Vector3.Lerp(_interpolator._path[i], _interpolator._path[i + 1], t);
                }
            }

            // The index of the point that starts the segment the cursor is on.
            private int SegmentIndex
            {
                get
                {
                    List<float> distances = _interpolator._distances;
                    int i = 0;
                    while (i + 2 < distances.Count && distances[i + 1] <= _distance)
                    {
                        i++;
                    }

                    return i;
                }
            }

            public void GetRemainingPath(List<Vector3> buffer)
            {
                buffer.Add(position);
                for (int i = SegmentIndex + 1; i < _interpolator._path.Count; i++)
                {
                    buffer.Add(_interpolator._path[i]);
                }
            }
        }
    }
}
