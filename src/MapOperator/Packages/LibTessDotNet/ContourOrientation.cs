namespace MapOperator.Packages.LibTessDotNet
{
    /// <summary>
    /// Winding a contour is turned to before tessellation; Original keeps it as given.
    /// </summary>
    public enum ContourOrientation
    {
        Original,
        Clockwise,
        CounterClockwise
    }
}
