namespace MapOperator.Runtime.Utils.Geometry
{
    /// <summary>
    /// Winding of a ring: Positive is counter-clockwise (positive signed area), Negative is
    /// clockwise, Undefined has no area.
    /// </summary>
    public enum Orientation
    {
        Negative,
        Positive,
        Undefined
    }
}
