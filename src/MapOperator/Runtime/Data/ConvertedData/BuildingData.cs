using System.Collections.Generic;
using System.Globalization;
using MapOperator.Runtime.Data.Dto;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// A building footprint in world space with its height in meters (from "height", else
    /// "building:levels" times the level height, else the default) and its footprint area.
    /// </summary>
    public class BuildingData : MapObjectData
    {
        public const float LevelHeight = 3f;
        public const float DefaultHeight = 9f;

        public float Height { get; set; }
        public float Surface { get; }
        public List<Tunnel> ConstructedTunnels { get; } = new List<Tunnel>();

        public BuildingData(OsmObject source, UnitySpacePosition unitySpacePosition, float defaultHeight = DefaultHeight) : base(source, unitySpacePosition)
        {
            Surface = unitySpacePosition.FoundationPolygon.Area;
            Height = ReadHeight(source.Tags, defaultHeight);
        }

        public static float ReadHeight(IDictionary<string, string> tags, float defaultHeight)
        {
            if (tags != null)
            {
                if (tags.TryGetValue("height", out var text) && float.TryParse(text.Replace("m", string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var height) && height > 0f)
                {
                    return height;
                }

                if (tags.TryGetValue("building:levels", out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var levels) && levels > 0f)
                {
                    return levels * LevelHeight;
                }
            }

            return defaultHeight;
        }
    }
}
