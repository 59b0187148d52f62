namespace MapOperator.Runtime.Serializers
{
    /// <summary>
    /// Map data file formats: plain JSON, or JSON compressed with GZip.
    /// </summary>
    public enum SerializerType
    {
        Json,
        JsonLz
    }
}
