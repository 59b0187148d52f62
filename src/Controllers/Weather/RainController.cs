/*
 * Splits rain into two layers: a light layer of emitters held by the base class, and a heavy layer
 * of extra particle systems that this class spawns over every map tile. InitPrecipitation builds
 * the heavy layer. UpdatePosition, SetActive, Play and Pause apply each call to that layer as well
 * as the base one. SetRateOverTime turns one requested rate into a light rate and a heavy rate
 * around the config threshold. RateOverTime reports whichever of the two is larger.
 */
using System.Collections.Generic;
using UnityEngine;
using Cameras;
using MapEssentials;

namespace Controllers.Weather
{
    public class RainController : PrecipitationController
    {
        [SerializeField]
        private ParticleSystem _heavyRainPrefab;

        /// <summary>
        /// Starts as the prefab's constant rate in Awake and is then replaced by every
        /// SetRateOverTime call.
        /// </summary>
        private float _heavyRainRateOverTime;

        private List<ParticleSystem> _heavyRains = new List<ParticleSystem>();

        /// <summary>
        /// Reports the larger of the light and heavy rates; the setter is empty, so assignments
        /// through this property change nothing.
        /// </summary>
        public override float RateOverTime
        {
            get
            {
                if (_heavyRainRateOverTime > _rateOverTime)
                {
                    return _heavyRainRateOverTime;
                }
                else
                {
                    return _rateOverTime;
                }
            }
            protected set
            {
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // Seeds the heavy rate from the prefab so RateOverTime has a meaningful value before
            // SetRateOverTime is first called.
            _heavyRainRateOverTime = _heavyRainPrefab.emission.rateOverTime.constant;
        }

        public override void InitPrecipitation(Map map, WeatherConfig weatherConfig)
        {
            base.InitPrecipitation(map, weatherConfig);

            for (int x = 0; x < map.TileGrid.Tiles.GetLength(0); x++)
            {
                for (int y = 0; y < map.TileGrid.Tiles.GetLength(1); y++)
                {
                    Vector3 tilePosition = map.TileGrid.Tiles[x, y].GetWorldPosition(map.TileSize);

                    // Minimum x/z corner of the tile, placed at height 200; the 4x4 emitter grid
                    // below is laid out from this corner.
                    Vector3 tileStartPos = new Vector3(tilePosition.x - map.TileSize / 2, 200, tilePosition.z - map.TileSize / 2);

                    for (int i = 0; i < 4; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            // Each emitter sits at the centre of one quarter-by-quarter cell of
                            // the tile, so with TileSize 8 the offsets from the corner are 8/8 +
                            // i*8/4 = 1, 3, 5, 7 on each axis; every tile gets 16 emitters.
                            ParticleSystem rain = Instantiate(_heavyRainPrefab, new Vector3(tileStartPos.x + map.TileSize / 8 + i * map.TileSize / 4, 200, tileStartPos.z + map.TileSize / 8 + j * map.TileSize / 4), Quaternion.identity, transform);
                            var rainMainModule = rain.shape;
                            // Scales the shape module to one quarter of a tile so the 16 emitters
                            // together cover the whole tile.
                            rainMainModule.scale = new Vector3(map.TileSize / 4, map.TileSize / 4, 1);

                            _heavyRains.Add(rain);
                        }
                    }

                }
            }
        }

        public override void UpdatePosition(float newZoom)
        {
            base.UpdatePosition(newZoom);

            // While paused, the heavy emitters are neither moved nor shown or hidden, so they stay
            // as they were when Pause ran.
            if (_isPaused)
            {
                return;
            }

            for (int i = 0; i < _heavyRains.Count; i++)
            {
                // Only the height follows the camera, kept 15 units below it; x and z stay on
                // their tiles.
                _heavyRains[i].transform.position = new Vector3(_heavyRains[i].transform.position.x, GameCamera.Active.transform.position.y - 15f, _heavyRains[i].transform.position.z);

                // Visibility is only switched when it changes; an emitter is hidden above the
                // cutoff zoom, and when it is shown again Play is called so emission resumes.
                if (newZoom > _weatherConfig.cameraHeightPrecipitationCutoff && _heavyRains[i].gameObject.activeSelf)
                {
                    _heavyRains[i].gameObject.SetActive(false);
                }
                else if (newZoom <= _weatherConfig.cameraHeightPrecipitationCutoff && !_heavyRains[i].gameObject.activeSelf)
                {
                    _heavyRains[i].gameObject.SetActive(true);
                    _heavyRains[i].Play();
                }
            }
        }

        public override void SetActive(bool active)
        {
            base.SetActive(active);

            for (int i = 0; i < _heavyRains.Count; i++)
            {
                _heavyRains[i].gameObject.SetActive(active);
            }

        }

        public override void Play()
        {
            base.Play();

            for (int i = 0; i < _heavyRains.Count; i++)
            {
                _heavyRains[i].Play();
            }
        }

        public override void Pause()
        {
            base.Pause();

            for (int i = 0; i < _heavyRains.Count; i++)
            {
                _heavyRains[i].Pause();
            }

            // Set after the base call so UpdatePosition skips the heavy emitters from now on.
            _isPaused = true;
        }

        /// <summary>
        /// Sets emission of both particle systems. One is used when rain emission is above threshold, other one is for any rain lower than the threshold.
        /// </summary>
        /// <param name="newValue">Rate value we want to assign to rain.</param>
        public override void SetRateOverTime(float newValue)
        {
            // Above the threshold the light rate falls as the heavy rate rises; with threshold 350
            // and newValue 500 this gives light 700-500=200 and heavy 150, while newValue 800
            // clamps light to 0 and gives heavy 450, and at exactly 350 the else branch gives
            // light 350 and heavy 0.
            if (newValue > _weatherConfig.heavyRainEmmisionThreshold)
            {
                _rateOverTime = Mathf.Clamp(2 * _weatherConfig.heavyRainEmmisionThreshold - newValue, 0, float.MaxValue);
                _heavyRainRateOverTime = newValue - _weatherConfig.heavyRainEmmisionThreshold;
            }
            else
            {
                _rateOverTime = newValue;
                _heavyRainRateOverTime = 0;
            }

            // The base class's light emitters get the light share, and the heavy emitters below
            // get the heavy share.
            for (int i = 0; i < _precipitations.Count; i++)
            {
                var emission = _precipitations[i].emission;
                emission.rateOverTime = _rateOverTime;
            }
            for (int i = 0; i < _heavyRains.Count; i++)
            {
                var emission = _heavyRains[i].emission;
                emission.rateOverTime = _heavyRainRateOverTime;
            }
        }
    }
}
