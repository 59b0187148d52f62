namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// Settings shared by generators that place map objects.
    /// </summary>
    public abstract class MapObjectsGeneratorConfig : GeneratorConfig
    {
        public bool BlockCollisionGrid = true;
    }
}
