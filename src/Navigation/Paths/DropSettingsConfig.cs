/*
 * Config asset holding two distances for resource drops, exposed through read-only properties: a
 * maximum drop radius (7.5 by default) and a distance outside the collect radius (25 by default).
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Navigation.Paths
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/DropSettingsConfig", fileName = "DropSettingsConfig", order = 0)]
    public class DropSettingsConfig : Config
    {
        [SerializeField] 
        private float resourceDropMaxRadius = 7.5f;
        
        [SerializeField] 
        private float dropOutsideCollectRadiusDistance = 25f;
        
        public float ResourceDropMaxRadius => resourceDropMaxRadius;
        
        public float DropOutsideCollectRadiusDistance => dropOutsideCollectRadiusDistance;
    }
}
