/*
 * Maps a building's tag dictionary to one RoofType by an exact, case-sensitive match on the
 * "roof:shape" value. A null dictionary, a missing tag or any value not listed gives Flat.
 */
using System.Collections.Generic;

namespace MapOperator.Runtime.MeshConstructors.Buildings.Roofs
{
    /// <summary>
    /// The roof of a building, read from its "roof:shape" tag; flat when the tag is missing or
    /// unknown.
    /// </summary>
    public class RoofConfig
    {
        public RoofType RoofType { get; }

        public RoofConfig(RoofType roofType)
        {
            RoofType = roofType;
        }

        public static RoofConfig FromTags(IDictionary<string, string> tags)
        {
            if (tags == null || !tags.TryGetValue("roof:shape", out var shape))
            {
                return new RoofConfig(RoofType.Flat);
            }

            // Matching is ordinal and exact, so "Gabled" or " gabled" fall to the default and give
            // Flat rather than Gabled.
            switch (shape)
            {
                case "pyramidal":
                    return new RoofConfig(RoofType.Pyramidal);
                case "gabled":
                    return new RoofConfig(RoofType.Gabled);
                case "hipped":
                    return new RoofConfig(RoofType.Hipped);
                case "skillion":
                    return new RoofConfig(RoofType.Skillion);
                case "dome":
                    return new RoofConfig(RoofType.Dome);
                default:
                    return new RoofConfig(RoofType.Flat);
            }
        }
    }
}
