using JutsuGamesConfig.Runtime;

namespace MapOperator.Runtime.Configs
{
    /// <summary>
    /// Base of the settings assets of the map generators.
    /// </summary>
    public abstract class GeneratorConfig : Config
    {
    }
}
