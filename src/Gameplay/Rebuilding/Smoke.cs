/*
 * Drives a production building's smoke particles. Smoke starts and stops with production, turns
 * with the current wind direction, and scales its speed, lifetime and emission with game time
 * speed, pausing in place while time is paused. Zenject calls Init, which subscribes to the
 * weather, production and time-speed events, and OnDestroy removes those subscriptions. Instances
 * come from the nested Factory, which is given the ProductionWork.
 */
using Controllers.Time;
using Controllers.Weather;
using Gameplay.Production;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;

namespace Gameplay.Rebuilding
{
    public class Smoke : MonoBehaviour
    {
        [SerializeField] 
        private ParticleSystem _smoke;
        
        private WeatherController _weatherController;
        private ProductionWork _productionWork;
        private TimeChangerController _timeChangerController;
        
        private bool _isPaused;
        /// <summary>
        /// These base values are captured once in Init. Every speed change scales from them, so
        /// repeated changes never compound.
        /// </summary>
        private float _initialSpeed;
        private float _initialLifeTime;
        private float _initialEmission;

        [Inject]
        public void Init(ProductionWork productionWork,  WeatherController weatherController,
            TimeChangerController timeChangerController)
        {
            _weatherController = weatherController;
            _weatherController.OnWeatherChanged += AdjustToWeather;
            _weatherController.OnWeatherChangedImmediately += AdjustToWeather;
            // Applied immediately so the smoke points the right way before any weather event
            // arrives.
            AdjustToWeather(_weatherController.CurrentWeather);

            _productionWork = productionWork;
            _productionWork.OnProductionResumed += StartSmoking;
            _productionWork.OnProductionPaused += StopSmoking;

            _timeChangerController = timeChangerController;
            _timeChangerController.OnTimeSpeedChange += CheckTimeSpeed;

            _isPaused = false;

            _initialSpeed = _smoke.main.startSpeed.constant;
            _initialLifeTime = _smoke.main.startLifetime.constant;
            _initialEmission = _smoke.emission.rateOverTime.constant;
        }

        private void OnDestroy()
        {
            // Stops the particles before the subscriptions are removed, so no handler restarts
            // them on a destroyed object.
            _smoke.Stop();
            _weatherController.OnWeatherChanged -= AdjustToWeather;
            _weatherController.OnWeatherChangedImmediately -= AdjustToWeather;
            _productionWork.OnProductionResumed -= StartSmoking;
            _productionWork.OnProductionPaused -= StopSmoking;
            _timeChangerController.OnTimeSpeedChange -= CheckTimeSpeed;
        }

        private void AdjustToWeather(WeatherState weatherState)
        {
            // Base orientation, with the wind direction added to z. For example, a wind direction
            // of 45 gives (-90, 0, -45). A null weather state keeps the base.
            Vector3 rotation = new Vector3(-90f, 0f, -90f);

            if (weatherState is not null)
            {
                rotation.z += weatherState.windDirection;
            }

            transform.localRotation = Quaternion.Euler(rotation);
        }

        private void StartSmoking()
        {
            _smoke.Play();
        }

        private void StopSmoking()
        {
            _smoke.Stop();
        }

        private void CheckTimeSpeed()
        {
            // On the first pause while smoke is playing, the particles are paused rather than
            // stopped, so they continue from where they were.
            if (TimeController.IsPaused && _smoke.isPlaying && _isPaused == false)
            {
                _smoke.Pause();
                _isPaused = true;
                return;
            }

            // The next speed change after a pause only resumes, and only if production is running.
            // That call returns before rescaling, so its multiplier takes effect on a later
            // change.
            if (_isPaused)
            {
                if (_productionWork.IsProducing)
                {
                    _smoke.Play();
                }
                _isPaused = false;
                return;
            }

            var main = _smoke.main;
            // Lifetime is divided and speed multiplied by the same factor. At 2x, a base lifetime
            // of 4 and speed of 1 become 2 and 2, so the plume keeps its length of 4, and doubling
            // emission keeps the particle count steady.
            main.startLifetime = _initialLifeTime / TimeController.SpeedMultiplier;
            main.startSpeed = _initialSpeed * TimeController.SpeedMultiplier;

            var emission = _smoke.emission;
            emission.rateOverTime = _initialEmission * TimeController.SpeedMultiplier;
        }

        [UsedImplicitly]
        public class Factory : PlaceholderFactory<ProductionWork, Smoke> { }
    }
}
