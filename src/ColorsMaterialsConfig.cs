/*
 * Config asset holding the emblem building material, the zoom-wall line material and a colour
 * dictionary, exposed through a lazily cached static Instance.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/Gameplay/ColorsMaterialsConfig", fileName = "ColorsMaterialsConfig")]
public class ColorsMaterialsConfig : Config
{
    [SerializeField] public Material emblematBuildingMaterial;
    [SerializeField] public Material materialLineForZoomWalls;
    [SerializeField] public Data.DictionaryColors dictionaryColors;

    private static ColorsMaterialsConfig _colorsMaterialsConfig;
    public static ColorsMaterialsConfig Instance
    {
        get
        {
            // The first access fetches the asset through Configs and caches it. Unity's null check
            // also triggers a refetch if the cached asset was destroyed.
            if (_colorsMaterialsConfig == null)
            {
                _colorsMaterialsConfig = Configs.GetConfig<ColorsMaterialsConfig>();
            }
            return _colorsMaterialsConfig;
        }
    }
}
