/*
 * Two value types model oriented boxes as corner offsets around a center: each world corner is its
 * local offset plus Origin, and rotation changes only the local offsets. BoundingBox stores the
 * four front corners and gets the back ones by reflecting them through the center. Rectangle lies
 * in the XZ plane, tracks its accumulated rotation so Contains can map points back into the
 * unrotated frame, and caches the axis-aligned XZ extent of its corners as Min and Max. Both
 * Rotate methods turn the current corners, so repeated calls compound.
 */
using System.Collections.Generic;
using MapOperator.Runtime.Utils.Extensions;
using UnityEngine;

namespace Utilities.ValueTypes
{
public struct BoundingBox
{
    public Vector3 LocalFrontTopLeft { get; private set; }
    public Vector3 LocalFrontTopRight { get; private set; }
    public Vector3 LocalFrontBottomLeft { get; private set; }
    public Vector3 LocalFrontBottomRight { get; private set; }

    /// <summary>
    /// Negating a front corner gives the diagonally opposite back corner because the box is
    /// centered on local zero, so FrontBottomRight (x, -y, -z) becomes (-x, y, z); rotation is
    /// linear, so this still holds after Rotate.
    /// </summary>
    public Vector3 LocalBackTopLeft => -LocalFrontBottomRight;
    public Vector3 LocalBackTopRight => -LocalFrontBottomLeft;
    public Vector3 LocalBackBottomLeft => -LocalFrontTopRight;
    public Vector3 LocalBackBottomRight => -LocalFrontTopLeft;

    public Vector3 FrontTopLeft => LocalFrontTopLeft + Origin;
    public Vector3 FrontTopRight => LocalFrontTopRight + Origin;
    public Vector3 FrontBottomLeft => LocalFrontBottomLeft + Origin;
    public Vector3 FrontBottomRight => LocalFrontBottomRight + Origin;
    public Vector3 BackTopLeft => LocalBackTopLeft + Origin;
    public Vector3 BackTopRight => LocalBackTopRight + Origin;
    public Vector3 BackBottomLeft => LocalBackBottomLeft + Origin;
    public Vector3 BackBottomRight => LocalBackBottomRight + Origin;
    public Vector3 Origin { get; }
    public Vector3 HalfExtents { get; }

    public BoundingBox(Vector3 origin, Vector3 halfExtents, Quaternion orientation)
        : this(origin, halfExtents)
    {
        Rotate(orientation);
    }

    public BoundingBox(Vector3 origin, Vector3 halfExtents)
    {
        LocalFrontTopLeft = new Vector3(-halfExtents.x, halfExtents.y, -halfExtents.z);
        LocalFrontTopRight = new Vector3(halfExtents.x, halfExtents.y, -halfExtents.z);
        LocalFrontBottomLeft = new Vector3(-halfExtents.x, -halfExtents.y, -halfExtents.z);
        LocalFrontBottomRight = new Vector3(halfExtents.x, -halfExtents.y, -halfExtents.z);
        Origin = origin;
        HalfExtents = halfExtents;
    }

    public void Rotate(Quaternion orientation)
    {
        // Only the four stored corners turn, and the back corners follow through negation; Origin
        // and HalfExtents stay unrotated.
        LocalFrontTopLeft = RotatePointAroundPivot(LocalFrontTopLeft, Vector3.zero, orientation);
        LocalFrontTopRight = RotatePointAroundPivot(LocalFrontTopRight, Vector3.zero, orientation);
        LocalFrontBottomLeft = RotatePointAroundPivot(LocalFrontBottomLeft, Vector3.zero, orientation);
        LocalFrontBottomRight = RotatePointAroundPivot(LocalFrontBottomRight, Vector3.zero, orientation);
    }

    private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion rotation)
    {
        Vector3 direction = point - pivot;
        return pivot + rotation * direction;
    }

    /// <summary>
    /// Clears the buffer, then fills it with the four bottom corners in world space, alternating
    /// front and back.
    /// </summary>
    public void GetCorners(List<Vector3> buffer)
    {
        buffer.Clear();

        buffer.Add(FrontBottomLeft);
        buffer.Add(BackBottomLeft);
        buffer.Add(FrontBottomRight);
        buffer.Add(BackBottomRight);
    }

    /// <summary>
    /// Built only from Origin and HalfExtents, so the result ignores any rotation; the size given
    /// is the full XZ extent, twice the half extents.
    /// </summary>
    public Rect AsRect()
    {
        return RectExtensions.FromPosition(Origin.ToVector2XZ(), HalfExtents.ToVector2XZ() * 2f);
    }
}

public struct Rectangle
{
    /// <summary>
    /// Kept unrotated: Contains turns the point back instead of turning the box.
    /// </summary>
    private readonly Vector3 _halfExtents;

    public Vector3 LocalTopLeft { readonly get; private set; }
    public Vector3 LocalTopRight { readonly get; private set; }
    public Vector3 LocalBottomLeft { readonly get; private set; }
    public Vector3 LocalBottomRight { readonly get; private set; }
    public Vector3 TopLeft => LocalTopLeft + Origin;
    public Vector3 TopRight => LocalTopRight + Origin;
    public Vector3 BottomLeft => LocalBottomLeft + Origin;
    public Vector3 BottomRight => LocalBottomRight + Origin;
    public readonly Vector3 Origin { get; }

    /// <summary>
    /// Axis-aligned extent of the world corners in the XZ plane; the Y-named fields hold Z values,
    /// as Min and Max show.
    /// </summary>
    private float _minX;
    private float _maxX;
    private float _minY;
    private float _maxY;
    private Quaternion _rotation;

    public Vector3 Min => new Vector3(_minX, 0, _minY);
    public Vector3 Max => new Vector3(_maxX, 0, _maxY);

    public Rectangle(Vector3 origin, Vector3 halfExtents, Quaternion orientation)
        : this(origin, halfExtents)
    {
        Rotate(orientation);
    }

    public Rectangle(Vector3 origin, Vector3 halfExtents)
    {
        _halfExtents = halfExtents;
        // Corners lie flat at y = 0, so halfExtents.y has no effect on them.
        LocalTopLeft = new Vector3(-halfExtents.x, 0f, halfExtents.z);
        LocalTopRight = new Vector3(halfExtents.x, 0f, halfExtents.z);
        LocalBottomLeft = new Vector3(-halfExtents.x, 0f, -halfExtents.z);
        LocalBottomRight = new Vector3(halfExtents.x, 0f, -halfExtents.z);
        Origin = origin.SetY(0);
        _rotation = Quaternion.identity;
        // Starting from opposite extremes lets the first corner scanned set every bound; for
        // example, halfExtents (2,0,1) at origin (10,5,0) gives Min (8,0,-1) and Max (12,0,1).
        _minX = float.MaxValue;
        _maxX = float.MinValue;
        _minY = float.MaxValue;
        _maxY = float.MinValue;
        FindMinMaxValues();
    }

    /// <summary>
    /// Like _rotation, which accumulates, the corners keep rotating from their current pose, so a
    /// second call rotates them again.
    /// </summary>
    public void Rotate(Quaternion orientation)
    {
        LocalTopLeft = RotatePointAroundPivot(LocalTopLeft, Vector3.zero, orientation);
        LocalTopRight = RotatePointAroundPivot(LocalTopRight, Vector3.zero, orientation);
        LocalBottomLeft = RotatePointAroundPivot(LocalBottomLeft, Vector3.zero, orientation);
        LocalBottomRight = RotatePointAroundPivot(LocalBottomRight, Vector3.zero, orientation);
        // Pre-multiplying puts the new turn after the earlier ones, the same order the corners
        // were turned in, so Contains can invert the total.
        _rotation = orientation * _rotation;
        // The bounds are reset before rescanning, or old extremes would survive; in the example
        // above, a 90° turn about Y gives Min (9,0,-2) and Max (11,0,2).
        _minX = float.MaxValue;
        _maxX = float.MinValue;
        _minY = float.MaxValue;
        _maxY = float.MinValue;
        FindMinMaxValues();
    }

    public bool Contains(Vector3 point)
    {
        // The offset from Origin is turned back into the unrotated frame and tested against the
        // half extents, with edges counting as inside; with that 90° turn, (10.5,0,1.5) maps to
        // (-1.5,0,0.5), which is inside. Y is not compared.
        var rotation = Quaternion.Inverse(_rotation);
        point = rotation * (point - Origin);
        return -_halfExtents.x <= point.x && _halfExtents.x >= point.x &&
               -_halfExtents.z <= point.z && _halfExtents.z >= point.z;
    }

    private static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion rotation)
    {
        Vector3 direction = point - pivot;
        return pivot + rotation * direction;
    }

    private void FindMinMaxValues()
    {
        TakeMinMaxValues(TopLeft);
        TakeMinMaxValues(TopRight);
        TakeMinMaxValues(BottomLeft);
        TakeMinMaxValues(BottomRight);
    }

    private void TakeMinMaxValues(Vector3 point)
    {
        if (_minX > point.x)
        {
            _minX = point.x;
        }

        if (_maxX < point.x)
        {
            _maxX = point.x;
        }

        if (_minY > point.z)
        {
            _minY = point.z;
        }

        if (_maxY < point.z)
        {
            _maxY = point.z;
        }
    }
}
}
