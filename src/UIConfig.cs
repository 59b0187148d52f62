/*
 * Defines the general UI config asset, with switches for the configuration menu and info panels, a
 * tooltip delay limited to 0–5 in the Inspector, and a time-button blink time.
 */
using JutsuGamesConfig.Runtime;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/UI", fileName = "UIConfig")]
public class UIConfig : Config
{
    public bool showConfigurationMenu = false;

    private static UIConfig _uiConfig;

    private static bool reloadMapConfig = false;

    /// <summary>
    /// General configuration of User interface
    /// </summary>
    public static UIConfig Instance
    {
        get
        {
            // Fetches through Configs.GetConfig on first access and again whenever the cached
            // reference is null or reloadMapConfig is set; otherwise it returns the cached
            // instance.
            if (_uiConfig == null || reloadMapConfig)
                _uiConfig = Configs.GetConfig<UIConfig>();
            return _uiConfig;
        }
    }

    public bool showInfoPanels = true;

    [Range(0, 5)]
    public float tooltipDelay = 1f;

    public float timeButtonBlinkTime = 0.25f;
}
