using MapOperator.Runtime.Configs;
using MapOperator.Runtime.Generators.Interfaces;

namespace MapOperator.Runtime.Generators
{
    /// <summary>
    /// A generator of map objects that take room on the collision grid.
    /// </summary>
    public abstract class CollidingMapObjectsGenerator : Generator
    {
        protected CollidingMapObjectsGenerator(MapObjectsGeneratorConfig config)
        {
            Config = config;
        }

        protected MapObjectsGeneratorConfig Config { get; }

        protected abstract MapObjectsGeneratorConfig GetConfig();
    }
}
