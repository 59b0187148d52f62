/*
 * Creates one particle emitter per map tile under this object and drives them together:
 * UpdatePosition keeps them below the active camera and switches them off above the config's
 * height cutoff, Play and Pause start or hold every emitter, and SetRateOverTime changes their
 * shared emission rate. Awake takes the starting rate from the prefab, InitPrecipitation must run
 * before the other calls, and UpdatePosition does nothing until it has set the config.
 */
using System.Collections.Generic;
using Cameras;
using MapEssentials;
using UnityEngine;

namespace Controllers.Weather
{
    /// <summary>
    /// Rain or snow over the map: one emitter per tile, kept under the camera and switched off
    /// when the camera is above the precipitation cutoff, all sharing one emission rate.
    /// </summary>
    public class PrecipitationController : MonoBehaviour
    {
        [SerializeField] protected ParticleSystem _precipitationPrefab;

        protected readonly List<ParticleSystem> _precipitations = new List<ParticleSystem>();
        protected WeatherConfig _weatherConfig;
        protected float _rateOverTime;
        protected bool _isPaused;

        public virtual float RateOverTime
        {
            get => _rateOverTime;
            protected set => _rateOverTime = value;
        }

        public bool IsPaused => _isPaused;

        protected virtual void Awake()
        {
            if (_precipitationPrefab != null)
            {
                // Every emitter created later gets this stored rate, so a rate set with
                // SetRateOverTime before InitPrecipitation also carries over.
                _rateOverTime = _precipitationPrefab.emission.rateOverTime.constant;
            }
        }

        public virtual void InitPrecipitation(Map map, WeatherConfig weatherConfig)
        {
            _weatherConfig = weatherConfig;
            if (_precipitationPrefab == null)
            {
                return;
            }

            for (int x = 0; x < map.TileGrid.Tiles.GetLength(0); x++)
            {
                for (int y = 0; y < map.TileGrid.Tiles.GetLength(1); y++)
                {
                    // Each emitter starts over its tile at height 200 until the first
                    // UpdatePosition moves it; its shape is scaled to one tile, so a tile size of
                    // 10 gives a 10 by 10 emitting area.
                    Vector3 tilePosition = map.TileGrid.Tiles[x, y].GetWorldPosition(map.TileSize);
                    ParticleSystem precipitation = Instantiate(_precipitationPrefab,
                        new Vector3(tilePosition.x, 200, tilePosition.z), Quaternion.identity, transform);
                    var shape = precipitation.shape;
                    shape.scale = new Vector3(map.TileSize, map.TileSize, 1);
                    var emission = precipitation.emission;
                    emission.rateOverTime = _rateOverTime;
                    _precipitations.Add(precipitation);
                }
            }
        }

        /// <summary>
        /// Follows the camera height; above the cutoff the emitters are off.
        /// </summary>
        public virtual void UpdatePosition(float newZoom)
        {
            // Paused emitters are neither moved nor switched on or off.
            if (_isPaused || _weatherConfig == null)
            {
                return;
            }

            bool visible = newZoom <= _weatherConfig.cameraHeightPrecipitationCutoff;
            // Emitters sit 15 units below the camera, so a camera at y 120 puts them at 105; with
            // no active camera they return to 200.
            float height = GameCamera.Active != null ? GameCamera.Active.transform.position.y - 15f : 200f;
            for (int i = 0; i < _precipitations.Count; i++)
            {
                ParticleSystem precipitation = _precipitations[i];
                Vector3 position = precipitation.transform.position;
                precipitation.transform.position = new Vector3(position.x, height, position.z);
                // Only emitters whose state differs are toggled, and one that comes back on is
                // started again with Play.
                if (precipitation.gameObject.activeSelf != visible)
                {
                    precipitation.gameObject.SetActive(visible);
                    if (visible)
                    {
                        precipitation.Play();
                    }
                }
            }
        }

        /// <summary>
        /// The paused flag is left alone, so while not paused the next UpdatePosition switches them
        /// back according to the zoom.
        /// </summary>
        public virtual void SetActive(bool active)
        {
            for (int i = 0; i < _precipitations.Count; i++)
            {
                _precipitations[i].gameObject.SetActive(active);
            }
        }

        public virtual void Play()
        {
            _isPaused = false;
            for (int i = 0; i < _precipitations.Count; i++)
            {
                _precipitations[i].Play();
            }
        }

        public virtual void Pause()
        {
            _isPaused = true;
            for (int i = 0; i < _precipitations.Count; i++)
            {
                _precipitations[i].Pause();
            }
        }

        public virtual void SetRateOverTime(float newValue)
        {
            _rateOverTime = newValue;
            for (int i = 0; i < _precipitations.Count; i++)
            {
                var emission = _precipitations[i].emission;
                emission.rateOverTime = newValue;
            }
        }
    }
}
