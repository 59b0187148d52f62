/*
 * Debug config whose nested building toggles pass themselves to a subscribed callback when
 * changed.
 */
using System;
using JutsuGamesConfig.Runtime;
using UnityEngine;

[CreateAssetMenu(menuName = "Configs/DebugConfig", fileName = "DebugConfig")]
public class DebugConfig : Config
{
    [Serializable]
    internal class BuildingSettings
    {
        public bool showHeight;
        public bool showSurface;
        public bool showResources;
        public bool showPoi;
        public Action<BuildingSettings> OnSettingsChanged;

        public void OnValueChanged()
        {
            OnSettingsChanged?.Invoke(this);
        }
    }

    [SerializeField] internal BuildingSettings buildingSettings;

    public void OnValidate()
    {
        // Inspector edits are forwarded only while playing inside the editor. In edit mode or in a
        // player build, no callback fires.
        if (!Application.isPlaying || !Application.isEditor)
        {
            return;
        }

        buildingSettings.OnValueChanged();
    }
}
