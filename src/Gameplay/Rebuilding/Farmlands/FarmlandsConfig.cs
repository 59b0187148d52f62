/*
 * Config asset made from the Configs/Gameplay/Farmlands menu, holding a farmland size that
 * defaults to 30 meters.
 */
using JutsuGamesConfig.Runtime;
using MapOperator.Runtime.Utils.Metrics;
using UnityEngine;

namespace Gameplay.Rebuilding.Farmlands
{
    [CreateAssetMenu(menuName = "Configs/Gameplay/Farmlands", fileName = "FarmlandsConfig")]
    public class FarmlandsConfig : Config
    {
        public Meter farmlandSize = new Meter(30f);
    }
}
