/*
 * Config asset for navigation: road settings created fresh for each asset, and a lane width that
 * defaults to 3.
 */
using MapOperator.Runtime.Configs;
using UnityEngine;

namespace MapOperator.Runtime.Generators.Navigation
{
    [CreateAssetMenu(menuName = "Configs/Map/Navigation", fileName = "NavigationConfig")]
    public class NavigationConfig : GeneratorConfig
    {
        public RoadsConfig roadsConfig = new RoadsConfig();
        public float LaneWidth = 3f;
    }
}
