namespace MapOperator.Runtime.MeshConstructors.Buildings.Roofs
{
    /// <summary>
    /// Roof shapes named after the OSM "roof:shape" values.
    /// </summary>
    public enum RoofType
    {
        Flat,
        Pyramidal,
        Gabled,
        Hipped,
        Skillion,
        Dome
    }
}
