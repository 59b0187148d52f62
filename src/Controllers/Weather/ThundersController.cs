/*
 * Repeatedly strikes a single Thunder at random spots around the camera. Init stores timings and
 * the active camera, and StartThunders then runs a loop that first loads the thunder clips if
 * needed. Each pass of the loop places the thunder within a 250 by 250 square centred on the
 * camera. It picks a close or far sound by distance from a camera-derived point, then waits a
 * random time. StopThunders only clears the flag, so the loop ends after its current wait, and
 * Pause skips strikes while the waits go on.
 */
using System.Collections;
using UnityEngine;
using Cameras;
using Audio;

namespace Controllers.Weather
{
    public class ThundersController : MonoBehaviour
    {
        [SerializeField]
        private Thunder thunder;

        private SoundEffectsHandler _soundEffectsHandler;

        private Vector3 _positionRange;

        private float _thunderTime;

        private bool _generateThunders;

        private float _minWaitTime;

        private float _maxWaitTime;

        private bool _isPaused;

        private float _distanceThreshold;

        private GameCamera _camera;

        public void Init(SoundEffectsHandler soundEffectsHandler, float thunderTime, float maxWaitTime, float distanceThreshold)
        {
            _soundEffectsHandler = soundEffectsHandler;
            // Only x and z are used, which gives an offset of up to ±125 from the camera on each
            // axis.
            _positionRange = new Vector3(250f, 0f, 250f);
            _thunderTime = thunderTime;
            _generateThunders = false;
            _isPaused = false;
            // The shortest gap between strike starts is twice the duration of one strike.
            _minWaitTime = thunderTime * 2f;
            _maxWaitTime = maxWaitTime;
            _distanceThreshold = distanceThreshold;
            _camera = GameCamera.Active;
        }

        public void StartThunders()
        {
            _generateThunders = true;
            StartCoroutine(GenerateThundersCor());
        }

        public void StopThunders()
        {
            _generateThunders = false;
        }

        public void Pause()
        {
            // Pausing only takes effect while strikes are being generated; Unpause clears the flag
            // in every case.
            if (_generateThunders)
            {
                _isPaused = true;
                thunder.Pause();
            }
        }

        public void Unpause()
        {
            _isPaused = false;
            thunder.Unpause();
        }

        private IEnumerator GenerateThundersCor()
        {
            Transform thunderTransform = thunder.transform;

            if (!_soundEffectsHandler.ThunderClipsLoaded)
            {
                yield return StartCoroutine(_soundEffectsHandler.LoadThunderClips());
            }

            while (_generateThunders)
            {
                if (!_isPaused)
                {
                    var thunderPosition = new Vector3(_camera.transform.position.x + Random.Range(-_positionRange.x / 2, _positionRange.x / 2), 0, _camera.transform.position.z + Random.Range(-_positionRange.z / 2, _positionRange.z / 2));
                    thunderTransform.position = thunderPosition;
                    thunderTransform.rotation = Quaternion.identity;

                    var edgePosition = GameCamera.Active.GetPositionOnYEqualsAndVieport(0, new Vector3(0.5f, 0, 0));

                    // Below _distanceThreshold the strike counts as close, and the same test picks
                    // both the FMOD event and the random clip.
                    float distance = Vector3.Distance(thunder.transform.position, edgePosition);
                    thunder.Strike(_thunderTime, distance < _distanceThreshold, _soundEffectsHandler.GetRandomThunderClip(distance < _distanceThreshold));
                }
                var waitTime = Random.Range(_minWaitTime, _maxWaitTime);
                // The wait also runs while paused, so after Unpause the next strike still waits
                // for the current interval to end.
                yield return new WaitForSeconds(waitTime);
            }
        }
    }
}
