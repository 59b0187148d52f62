/*
 * Value type bundling one graphics preset: quality index, shadow and grass levels, decoration and
 * effect toggles, and building simplification. Its equality members let two presets be compared
 * field by field.
 */
using System;

namespace Settings
{
    public struct GraphicsLevelData : IEquatable<GraphicsLevelData>
    {
        public int quality;
        public SettingLevel shadows;
        public SettingLevel grass;
        public bool roofDecorations;
        public bool groundDecorations;
        public bool cloudShadows;
        public bool ambientOcclusion;
        public float buildingSimplification;
        public GraphicsLevelData(int q, SettingLevel s, SettingLevel g, bool r, bool gr, bool c, bool a, float buildingSimplification)
        {
            quality = q;
            shadows = s;
            grass = g;
            roofDecorations = r;
            groundDecorations = gr;
            cloudShadows = c;
            ambientOcclusion = a;
            this.buildingSimplification = buildingSimplification;
        }
        
        /// <summary>
        /// Routes through static object.Equals, which boxes both values and ends in the object
        /// override below.
        /// </summary>
        public bool Equals(GraphicsLevelData other)
        {
            return Equals(other, this);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (GetType() != obj.GetType()) return false;
            GraphicsLevelData gld = (GraphicsLevelData)obj;
            // buildingSimplification takes no part in the comparison, so presets differing only
            // there count as equal.
            return gld.quality == quality && gld.shadows == shadows && gld.grass == grass && gld.roofDecorations == roofDecorations && gld.groundDecorations == groundDecorations &&  gld.cloudShadows == cloudShadows && gld.ambientOcclusion == ambientOcclusion;
        }

        public override int GetHashCode()
        {
            // Sums the compared fields, with each bool adding 1 when true and 0 when false. For
            // example, quality 3 with two true flags gives 3 + shadows + grass + 2.
            // buildingSimplification is left out, matching Equals.
            return (quality + (int)shadows + (int)grass + roofDecorations.GetHashCode() + groundDecorations.GetHashCode() + cloudShadows.GetHashCode() + ambientOcclusion.GetHashCode()).GetHashCode();
        }

        public static bool operator ==(GraphicsLevelData g1, GraphicsLevelData g2) => g1.Equals(g2);
        public static bool operator !=(GraphicsLevelData g1, GraphicsLevelData g2) => !g1.Equals(g2);
    }   
}
