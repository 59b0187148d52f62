/*
 * Config asset with two integer display limits for view layers: how many building names to show
 * and how many characters to show.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Core.Configs
{
    [CreateAssetMenu(menuName = "Configs/ViewLayersConfig", fileName = "ViewLayersConfig", order = 0)]

    public class ViewLayersConfig : Config
    {
        [SerializeField] private int maxBuildingNamesToShow;
        [SerializeField] private int maxCharsCountToShow;

        public int MaxBuildingNamesToShow => maxBuildingNamesToShow;
        public int MaxCharsCountToShow => maxCharsCountToShow;
    }
}
