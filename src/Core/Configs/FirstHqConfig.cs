/*
 * Volume thresholds for a first HQ building, with checks that tell whether a building fits full or
 * partial adaptation and what fraction to adapt.
 */
using Gameplay.Buildings;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = "Configs/AnyCity/FirstHqConfig", fileName = "FirstHqConfig", order = 0)]
    public class FirstHqConfig : Config
    {
        [SerializeField] private float minVolume;
        [SerializeField] private float maxVolumeForFullAdapt;
        [SerializeField] private float maxVolumeForPartialAdapt;
        [SerializeField] private float bigVolumeWarning;

        public float MinVolume => minVolume;
        public float MaxVolumeForFullAdapt => maxVolumeForFullAdapt;
        public float MaxVolumeForPartialAdapt => maxVolumeForPartialAdapt;
        public float BigVolumeWarning => bigVolumeWarning;

        public bool CanBeFullyAdapted(Building building)
        {
            return building.Volume <= maxVolumeForFullAdapt;
        }

        public bool CanBePartiallyAdapted(Building building)
        {
            // Both bounds are strict, so volumes equal to minVolume or to maxVolumeForPartialAdapt
            // are not partially adaptable.
            return building.Volume > minVolume && building.Volume < maxVolumeForPartialAdapt;
        }

        /// <summary>
        /// Returns 1 for a building that fits full adaptation, and also for one that fits neither
        /// case. In the partial range the volume is already above maxVolumeForFullAdapt, so the
        /// result is maxVolumeForFullAdapt divided by the volume. For example, a limit of 100 and a
        /// volume of 400 give 0.25.
        /// </summary>
        public float AdaptValueFor(Building building)
        {
            if (CanBeFullyAdapted(building))
            {
                return 1.0f;
            }

            if (CanBePartiallyAdapted(building))
            {
                return Mathf.Min(building.Volume, MaxVolumeForFullAdapt) / building.Volume;
            }

            return 1.0f;
        }
    }
}
