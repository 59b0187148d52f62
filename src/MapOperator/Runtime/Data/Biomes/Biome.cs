using System;
using System.Text;
using MapOperator.Runtime.Configs;

namespace MapOperator.Runtime.Data.Biomes
{
    /// <summary>
    /// Regional settings of the place a map is made for. Games derive their own biome with more
    /// settings.
    /// </summary>
    [Serializable]
    public class Biome
    {
        public string name;
        public string region;

        public virtual string GetString()
        {
            var builder = new StringBuilder();
            builder.Append("Biome: ");
            builder.AppendLine(name);
            builder.Append("Region: ");
            builder.AppendLine(region);
            return builder.ToString();
        }

        /// <summary>
        /// Fills the fields that are unset here from the other biome.
        /// </summary>
        public virtual void CopyFrom(Biome otherBiome)
        {
            if (otherBiome == null)
            {
                return;
            }

            name ??= otherBiome.name;
            region ??= otherBiome.region;
        }

        /// <summary>
        /// Lets the biome change generator settings before a map is generated.
        /// </summary>
        public virtual void UpdateMapConfig(MapGeneratorConfigs mapConfig)
        {
        }

        public override string ToString() => GetString();
    }
}
