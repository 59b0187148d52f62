/*
 * Asset that pairs a custom building type with an addressable prefab reference and can be created
 * from the editor's asset menu.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace Gameplay.Rebuilding.CustomBuildings
{
    [CreateAssetMenu(fileName = "CustomBuildingDraft", menuName = "SELROZO/Buildings/CustomBuildingDraft")]
    public class CustomBuildingDraft : ScriptableObject
    {
        public CustomBuildingType type;
        public AssetReferenceGameObject assetReferenceGameObject;
    }
}
