/*
 * Serializable snapshot of six counts for a zone, with value equality across every count and a
 * multi-line text form.
 */
using System;
using System.Text;

namespace Gameplay.Stats
{
    [Serializable]
    public struct ZoneStats : IEquatable<ZoneStats>
    {
        public int WallCount;
        public int TowerCount;
        public int GateCount;
        public int BuildingCount;
        public int ResourcesCount;
        public int CitizensCount;

        /// <summary>
        /// Prints five counts, one per line in the order shown; ResourcesCount is not included.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine($"Wall : {WallCount}");
            builder.AppendLine($"Tower : {TowerCount}");
            builder.AppendLine($"Citizens : {CitizensCount}");
            builder.AppendLine($"Gate : {GateCount}");
            builder.AppendLine($"Building : {BuildingCount}");
            return builder.ToString();
        }
        /// <summary>
        /// Field-by-field comparison of all six counts.
        /// </summary>
        public bool Equals(ZoneStats other)
        {
            return WallCount == other.WallCount 
                   && TowerCount == other.TowerCount 
                   && GateCount == other.GateCount 
                   && BuildingCount == other.BuildingCount 
                   && ResourcesCount == other.ResourcesCount 
                   && CitizensCount == other.CitizensCount;
        }
    }
}
