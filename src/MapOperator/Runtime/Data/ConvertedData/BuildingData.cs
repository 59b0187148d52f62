/*
 * Builds a building's world-space data from an OSM object. The surface comes from the footprint
 * polygon's area, the height from ReadHeight, the roof settings from the tags and the colour from
 * ParseColor. ParseColor and ReadHeight are static and public, so other code can call them on raw
 * tag text.
 */
using System.Collections.Generic;
using System.Globalization;
using MapOperator.Runtime.Data.Dto;
using MapOperator.Runtime.MeshConstructors.Buildings.Roofs;
using UnityEngine;

namespace MapOperator.Runtime.Data.ConvertedData
{
    /// <summary>
    /// A building footprint in world space with its height in meters (from "height", else
    /// "building:levels" times the level height, else the default) and its footprint area.
    /// </summary>
    public class BuildingData : MapObjectData
    {
        /// <summary>
        /// One floor; "building:levels"=4 gives 12 meters.
        /// </summary>
        public const float LevelHeight = 3f;
        public const float DefaultHeight = 9f;

        public float Height { get; set; }
        public float Surface { get; }
        public List<Tunnel> ConstructedTunnels { get; } = new List<Tunnel>();
        public RoofConfig RoofConfig { get; }

        /// <summary>
        /// The "building:colour" tag as a colour (#rrggbb, #rgb or a basic colour name); white when
        /// missing or unreadable.
        /// </summary>
        public Color Color { get; }

        public BuildingData(OsmObject source, UnitySpacePosition unitySpacePosition, float defaultHeight = DefaultHeight) : base(source, unitySpacePosition)
        {
            Surface = unitySpacePosition.FoundationPolygon.Area;
            Height = ReadHeight(source.Tags, defaultHeight);
            RoofConfig = RoofConfig.FromTags(source.Tags);
            // A null tag dictionary or a missing "building:colour" key gives white without calling
            // ParseColor.
            Color = source.Tags != null && source.Tags.TryGetValue("building:colour", out var colour) ? ParseColor(colour) : Color.white;
        }

        public static Color ParseColor(string text)
        {
            // Trimming and lowercasing let " Red" and "#FFAA00" match the cases below.
            text = text.Trim().ToLowerInvariant();
            // Only these six names are known; any other name falls through to the hex check and
            // then to white.
            switch (text)
            {
                case "black": return Color.black;
                case "gray":
                case "grey": return Color.gray;
                case "red": return Color.red;
                case "green": return Color.green;
                case "blue": return Color.blue;
                case "yellow": return Color.yellow;
            }

            if (text.StartsWith("#"))
            {
                text = text.Substring(1);
                if (text.Length == 3)
                {
                    // The short form doubles each digit: "#f0a" becomes "ff00aa".
                    text = new string(new[] { text[0], text[0], text[1], text[1], text[2], text[2] });
                }

                // Only exactly six hex digits pass: "ff00aa" gives rgb 0xFF00AA, read as red
                // 255/255=1, green 0, blue 170/255≈0.667, alpha 1.
                if (text.Length == 6 && int.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var rgb))
                {
                    return new Color(((rgb >> 16) & 255) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, 1f);
                }
            }

            // "#12345", "#xyz" and unknown names all end here as white.
            return Color.white;
        }

        public static float ReadHeight(IDictionary<string, string> tags, float defaultHeight)
        {
            if (tags != null)
            {
                // Every "m" is removed before parsing: "12 m" becomes "12" and "12.5m" becomes
                // 12.5. A zero, negative or unreadable height falls through to the levels tag.
                if (tags.TryGetValue("height", out var text) && float.TryParse(text.Replace("m", string.Empty).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out var height) && height > 0f)
                {
                    return height;
                }

                // Levels may be fractional: "2.5" gives 2.5 × 3 = 7.5 meters.
                if (tags.TryGetValue("building:levels", out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var levels) && levels > 0f)
                {
                    return levels * LevelHeight;
                }
            }

            // Reached for null tags or when neither tag gives a positive number.
            return defaultHeight;
        }
    }
}
