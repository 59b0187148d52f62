/*
 * Holds tunable values for adapting buildings and derives two results from them: a view-range
 * multiplier that grows linearly with building height, and a choice between horizontal and
 * vertical adaptation that compares the foundation's footprint with the building's height. Other
 * code reads the values through read-only properties. The Range attributes only bound what the
 * inspector lets you enter.
 */
using JutsuGamesConfig.Runtime;
using Utilities.Extensions;
using UnityEngine;

namespace Gameplay.Buildings
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/AdaptConfig", fileName = "AdaptConfig", order = 0)]
    public class AdaptConfig : Config
    {
        [Range(10, 300)]
        [SerializeField]
        private float maxBuildingHeightForViewRangeIncrease = 200;

        [Range(1, 100)]
        [SerializeField]
        private float minBuildingHeightForViewRangeIncrease = 30;

        [Range(1, 3)]
        [SerializeField]
        private float maxViewRangeIncrease = 1.5f;

        [SerializeField]
        private int minVolumeForPartialAdapt = default;

        [SerializeField]
        private int minHeightForVerticalAdapt = default;

        [SerializeField]
        private float minStartDragTime = default;

        [SerializeField]
        private GameObject emblemPrefab = default;

        [Range(1, 5)]
        [SerializeField]
        private float emblemScale = 1.5f;

        [SerializeField]
        private float buildingsMaxVolume = 50000;

        [SerializeField]
        private float parkingPointMaxDistance = 10;

        [SerializeField]
        private float minimalRatioDiffForExtraAdapt = 0.075f;

        public int MinVolumeForPartialAdapt => minVolumeForPartialAdapt;
        public int MinHeightForVerticalAdapt => minHeightForVerticalAdapt;
        public float MinStartDragTime => minStartDragTime;
        public GameObject EmblemPrefab => emblemPrefab;
        public float EmblemScale => emblemScale;
        public float BuildingsMaxVolume => buildingsMaxVolume;
        public float ParkingPointMaxDistance => parkingPointMaxDistance;
        public float MinimalRatioDiffForExtraAdapt => minimalRatioDiffForExtraAdapt;

        /// <summary>
        /// The result lies on a line through (min height, 1) and (max height,
        /// maxViewRangeIncrease). With the defaults 30, 200 and 1.5, the slope is 0.5/170, so
        /// height 30 gives 1, 115 gives 1.25 and 200 gives 1.5. Heights below the minimum are
        /// raised to it, so the result never drops under 1. Heights above the maximum are not
        /// clamped, so 370 gives 2.
        /// </summary>
        public float GetViewRangeModifier(float buildingHeight)
        {
            if (buildingHeight < minBuildingHeightForViewRangeIncrease)
                buildingHeight = minBuildingHeightForViewRangeIncrease;

            return (maxViewRangeIncrease - 1) / (maxBuildingHeightForViewRangeIncrease -
                                                 minBuildingHeightForViewRangeIncrease) * buildingHeight +
                   (1 - minBuildingHeightForViewRangeIncrease * (maxViewRangeIncrease - 1) /
                    (maxBuildingHeightForViewRangeIncrease - minBuildingHeightForViewRangeIncrease));
        }

        public AdaptationStyle SelectAdaptationStyle(Building building)
        {
            if (IsBuildingWidthMoreThanHeight(building))
                return AdaptationStyle.Horizontal;

            return AdaptationStyle.Vertical;
        }

        private bool IsHeightIsBiggerThanMinHeight(Building building) =>
            building.RawBuilding.Height >= MinHeightForVerticalAdapt;

        private bool IsBuildingWidthMoreThanHeight(Building building)
        {
            building.RawBuilding.Data.UnitySpacePosition.FoundationPolygon.LongestDiagonal(
                out float longestDiagonalLength, out var longestDiagonalStartPoint,
                out var longestDiagonalEnd);
            // Only the diagonal length is used. A diagonal of 70 divides to 50, so a building 50
            // high counts as wider (Horizontal) and one 51 high does not (Vertical).
            return longestDiagonalLength / 1.4f >= building.RawBuilding.Height;
        }
    }
}
