// Stand-in for Unity's Rect: an axis-aligned 2D rectangle.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float _x;
        private float _y;
        private float _width;
        private float _height;

        public Rect(float x, float y, float width, float height)
        {
            _x = x;
            _y = y;
            _width = width;
            _height = height;
        }

        public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y)
        {
        }

        public float x { get => _x; set => _x = value; }
        public float y { get => _y; set => _y = value; }
        public float width { get => _width; set => _width = value; }
        public float height { get => _height; set => _height = value; }

        public Vector2 position
        {
            get => new Vector2(_x, _y);
            set
            {
                _x = value.x;
                _y = value.y;
            }
        }

        public Vector2 size
        {
            get => new Vector2(_width, _height);
            set
            {
                _width = value.x;
                _height = value.y;
            }
        }

        public Vector2 center
        {
            get => new Vector2(_x + _width / 2f, _y + _height / 2f);
            set
            {
                _x = value.x - _width / 2f;
                _y = value.y - _height / 2f;
            }
        }

        /// <summary>
        /// Unlike Unity, whose xMin is always x and xMax always x + width, these getters give the
        /// lower and higher edge. For example, x 10 and width -4 give xMin 6 and xMax 10 here, but
        /// 10 and 6 in Unity. The setters and Contains use these flipped bounds.
        /// </summary>
        public float xMin
        {
            get => Math.Min(_x, _x + _width);
            set
            {
                float oldMax = xMax;
                _x = value;
                _width = oldMax - _x;
            }
        }

        public float yMin
        {
            get => Math.Min(_y, _y + _height);
            set
            {
                float oldMax = yMax;
                _y = value;
                _height = oldMax - _y;
            }
        }

        public float xMax
        {
            get => Math.Max(_x, _x + _width);
            set => _width = value - _x;
        }

        public float yMax
        {
            get => Math.Max(_y, _y + _height);
            set => _height = value - _y;
        }

        public Vector2 min
        {
            get => new Vector2(xMin, yMin);
            set
            {
                xMin = value.x;
                yMin = value.y;
            }
        }

        public static Rect MinMaxRect(float xmin, float ymin, float xmax, float ymax) => new Rect(xmin, ymin, xmax - xmin, ymax - ymin);

        /// <summary>
        /// Because of the flipped bounds, a point inside a rect with negative width or height
        /// counts as contained here. Unity's one-argument Contains returns false for such a rect.
        /// </summary>
        public bool Contains(Vector2 point) => point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;

        public bool Contains(Vector3 point) => Contains(new Vector2(point.x, point.y));

        /// <summary>
        /// Without allowInverse a rect with a negative width or height contains nothing.
        /// </summary>
        public bool Contains(Vector3 point, bool allowInverse)
        {
            if (!allowInverse && (_width < 0f || _height < 0f))
            {
                return false;
            }

            return Contains(point);
        }

        public bool Equals(Rect other) => _x == other._x && _y == other._y && _width == other._width && _height == other._height;
        public override bool Equals(object other) => other is Rect r && Equals(r);
        public override int GetHashCode() => _x.GetHashCode() ^ (_width.GetHashCode() << 2) ^ (_y.GetHashCode() >> 2) ^ (_height.GetHashCode() >> 1);

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + _x.ToString("F2", c) + ", y:" + _y.ToString("F2", c) + ", width:" + _width.ToString("F2", c) + ", height:" + _height.ToString("F2", c) + ")";
        }
    }
}
