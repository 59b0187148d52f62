/*
 * Applies the grass setting to the Terrain on the same GameObject. Awake caches the terrain, turns
 * off its shadow casting and applies once. Apply can be called again after GameSettings.GrassLevel
 * changes. It scales a per-level base density by GrassDensityModifier and sends a GRASS_LEVEL
 * analytics event only when the level differs from the last one seen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Settings
{
    [RequireComponent(typeof(Terrain))]
    public class TerrainSettings : MonoBehaviour
    {
        private Terrain _terrain;
        /// <summary>
        /// Grass level as of the last report. Awake records it before its own Apply, so that first
        /// Apply sends no event.
        /// </summary>
        private SettingLevel _lastGrassLevel;
        
        private void Awake()
        {
            _terrain = GetComponent<Terrain>();
            _terrain.shadowCastingMode = ShadowCastingMode.Off;
            UpdateLastGrassLevel();
            Apply();
        }

        public void Apply()
        {
            // Detail distance is reset to 1500 on every call, whatever the level.
            _terrain.detailObjectDistance = 1500;
            switch (GameSettings.Instance.GrassLevel)
            {
                case SettingLevel.High:
                    _terrain.drawTreesAndFoliage = true;
                    // With modifier 1 the densities are 0.40, 0.31 and 0.20; a modifier of 2
                    // doubles them to 0.80, 0.62 and 0.40.
                    _terrain.detailObjectDensity = 0.40f * GameSettings.Instance.GrassDensityModifier;
                    break;
                case SettingLevel.Medium:
                    _terrain.drawTreesAndFoliage = true;
                    _terrain.detailObjectDensity = 0.31f  * GameSettings.Instance.GrassDensityModifier;
                    break;
                case SettingLevel.Low:
                    _terrain.drawTreesAndFoliage = true;
                    _terrain.detailObjectDensity = 0.20f  * GameSettings.Instance.GrassDensityModifier;
                    break;
                // Off only stops drawing foliage and leaves detailObjectDensity at its previous
                // value.
                case SettingLevel.Off:
                    _terrain.drawTreesAndFoliage = false;
                    break;
                // Unrecognised levels behave like Low.
                default:
                    _terrain.drawTreesAndFoliage = true;
                    _terrain.detailObjectDensity = 0.20f * GameSettings.Instance.GrassDensityModifier;
                    break;
            }

            // The stored level is updated before the event is built, so both the numeric value and
            // the enum name describe the new level.
            if (_lastGrassLevel != GameSettings.Instance.GrassLevel)
            {
                UpdateLastGrassLevel();

                Dictionary<string, object> param = new Dictionary<string, object>
                {
                    {"settingsGrassLevelValue", (int)_lastGrassLevel},
                    {"label", Enum.GetName(typeof(SettingLevel), _lastGrassLevel)}
                    
                };
                AnalyticsHandler.Instance.Send("GRASS_LEVEL", param, false);
            }
        }
        
        private void UpdateLastGrassLevel()
        {
            _lastGrassLevel = GameSettings.Instance.GrassLevel;
        }
    }
}
