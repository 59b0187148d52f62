/// <summary>
/// This carries a single progress value for map generation; the field is public and set after the
/// object is built.
/// </summary>
public class MapGenerationProgressSignal
{
    public float Progress;
    
    public MapGenerationProgressSignal() { }
}
