/*
 * Editable config asset holding two serialized references, a resource and a squad resource panel
 * prefab, with no logic.
 */
using UI.InfoPanels;
using JutsuGamesConfig.Runtime;
using UnityEngine;

namespace Gameplay
{
	[CreateAssetMenu(menuName = "Configs/Gameplay/PrefabConfig", fileName = "PrefabConfig", order = 0)]
    public class PrefabConfig : Config
    {
        [SerializeField]
        public GameResources.Resource resource;
        
        [SerializeField]
        public ResourcePanel squadResourcePanelPrefab;
    }
}
