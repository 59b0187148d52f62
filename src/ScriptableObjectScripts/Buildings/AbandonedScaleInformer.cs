/*
 * Maps a building's height and surface to a BuildingScaleType through a 2D table indexed first by
 * surface and then by height. Each value becomes an index by counting how many thresholds in its
 * array it exceeds, and the table entry at those two indices is returned. A missing table, an
 * empty threshold array or an index past the table's edge all yield Small.
 */
using MapEssentials.Temp;
using UnityEngine;
using Sirenix.OdinInspector;

namespace ScriptableObjectScripts.Buildings
{
    [CreateAssetMenu(fileName = "AbandonedScaleInformer", menuName = "ScriptableObject/AbandonedScaleInformer")]
    public class AbandonedScaleInformer : SerializedScriptableObject
    {
        public int[] HorizontalIndices ;
        public int[] VerticalIndices;

        public BuildingScaleType[,]  BuildingScaleTypesTypes;

        public BuildingScaleType GetBuildingScaleTypeType(float height , float surface)
        {
            if(!IsInformerValid())
                return BuildingScaleType.Small;

            var surfaceIndex = SetSurfaceIndex(surface);
            var heightIndex = SetHeightIndex(height);

            if (AreIndicesValid(heightIndex, surfaceIndex))
                return BuildingScaleTypesTypes[surfaceIndex , heightIndex];
            else   
                return BuildingScaleType.Small;
        }

        int SetHeightIndex(float height)
        {
            int heightOutput = 0;
            // Counts the thresholds strictly exceeded, so their order does not matter: with {10,
            // 20, 40}, a height of 25 gives 2, and a height of exactly 20 gives 1.
            for (int i = 0; i < VerticalIndices.Length; i++)
            {
                int verticalIndex = VerticalIndices[i];
                if (height > verticalIndex)
                    heightOutput++;
            }

            return heightOutput;
        }
        
        int SetSurfaceIndex(float surface)
        {
            int surfaceOutput = 0;
            // Uses the same counting as for height: a surface of 150 against {100, 200} gives 1.
            for (int i = 0; i < HorizontalIndices.Length; i++)
            {
                int horizontalIndex = HorizontalIndices[i];
                if (surface > horizontalIndex)
                    surfaceOutput++;
            }

            return surfaceOutput;
        }

        bool IsInformerValid()
        {
            if (BuildingScaleTypesTypes == null)
                return false; 
            if (HorizontalIndices.Length == 0)
                return false; 
            if (VerticalIndices.Length == 0)
                return false;

            return true;
        }

        /// <summary>
        /// The check fails when either index falls outside the table in its
        /// dimension.
        /// </summary>
        bool AreIndicesValid(int heightIndex , int surfaceIndex)
        {
            // The counts are never negative, so only the upper bounds need checking; n thresholds
            // can produce an index of n, so a dimension needs n+1 entries to cover every range.
            if (surfaceIndex >= BuildingScaleTypesTypes.GetLength(0) || heightIndex >= BuildingScaleTypesTypes.GetLength(1))
                return false;

            return true;
        }
    }
}
