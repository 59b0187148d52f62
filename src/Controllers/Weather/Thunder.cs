/*
 * Plays one lightning strike over a given duration as a coroutine. It drives a shader progress
 * value from 0 toward 1 and ramps a flash opacity up before the midpoint and down after it. On the
 * first frame past the midpoint it turns the light on and plays one sound, then dims the light a
 * little on each later frame. The sound goes to an FMOD event when Unity audio is disabled, and
 * otherwise to the AudioSource with the given clip. Every Strike call starts its own coroutine, so
 * strikes that overlap drive the same renderer and light.
 */
using System.Collections;
using UnityEngine;
using Audio;

namespace Controllers.Weather
{
    public class Thunder : MonoBehaviour
    {
        [SerializeField]
        private new Renderer thunderRenderer;
        [SerializeField]
        private new Light thunderLight;
        [SerializeField]
        private AudioSource audioSource;

        /// <summary>
        /// Subtracted from the light intensity once per frame after the strike starts; it is not
        /// scaled by delta time.
        /// </summary>
        [SerializeField]
        private float lightIntensityChange;
        /// <summary>
        /// Added to the flash intensity on every frame before the midpoint, so with 0.1 the opacity
        /// reaches 0.5 after five frames.
        /// </summary>
        [SerializeField]
        private float flashIntensityIncrease;
        /// <summary>
        /// Subtracted from the flash intensity on every frame after the midpoint.
        /// </summary>
        [SerializeField]
        private float flashIntensityDecrease;

        /// <summary>
        /// Holds the last value written to the material, so the current state shows in the
        /// inspector.
        /// </summary>
        [SerializeField, Range(0, 1)]
        private float _thunderProgress;
        [SerializeField, Range(0, 1)]
        private float _thunderOpacity;

        private bool _isPaused;

        /// <summary>
        /// Property IDs are looked up once and shared by all instances, which avoids string lookups
        /// on every frame.
        /// </summary>
        private static readonly int ThunderProgressPropertyID = Shader.PropertyToID("_ThunderProgress");

        private static readonly int OpacityPropertyID = Shader.PropertyToID("_Opacity");

        private const string CloseLightningSoundPath = "event:/Ambiences/Weather/Thunder/AMB_ThunderShotClose";
        private const string FarLightningSoundPath = "event:/Ambiences/Weather/Thunder/AMB_ThunderShotDistance";


        public void Strike(float thunderTime, bool isLightningClose, AudioClip thunderClip)
        {
            StartCoroutine(StrikeCor(thunderTime, isLightningClose, thunderClip));
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Unpause()
        {
            _isPaused = false;
        }

        private IEnumerator StrikeCor(float thunderTime, bool isLightningClose, AudioClip thunderClip)
        {
            float elapsedTime = 0f;
            float thunderIntensity = 0;
            bool thunderStarted = false;

            while (elapsedTime < thunderTime)
            {
                // Time keeps advancing while paused, so a pause freezes the visuals but does not
                // lengthen the strike.
                if (_isPaused)
                {
                    elapsedTime += Time.TimeController.GameplayDeltaTime;
                    yield return null;
                    continue;
                }

                // Progress is elapsed time over duration; if thunderTime is 0 or less the loop
                // never runs and only the final reset happens.
                SetThunderProgress(elapsedTime / thunderTime);

                // A progress of exactly 0.5 matches neither branch, so that frame leaves the
                // intensity unchanged.
                if (_thunderProgress < 0.5f)
                {
                    thunderIntensity += flashIntensityIncrease;
                }

                if (_thunderProgress > 0.5f)
                {
                    // Light and sound start only on the first frame past the midpoint, so they
                    // fire exactly once per strike.
                    if (!thunderStarted)
                    {
                        thunderStarted = true;
                        thunderLight.intensity = 1;
                        if (FmodHelper.UnityAudioDisabled)
                        {
                            FmodHelper.PlayOneShot(
                                isLightningClose ? CloseLightningSoundPath : FarLightningSoundPath,
                                transform.position
                            );
                        }
                        else
                        {
                            audioSource.PlayOneShot(thunderClip);
                        }
                    }
                    else
                    {
                        thunderLight.intensity -= lightIntensityChange;
                    }

                    thunderIntensity -= flashIntensityDecrease;
                }

                // Keeps the opacity within 0 to 1: values above 1 are capped at 1, and values of 0
                // or less give 0.
                if (thunderIntensity > 0 && thunderIntensity < 1)
                {
                    SetThunderOpacity(thunderIntensity);
                }
                else if (thunderIntensity > 1)
                {
                    SetThunderOpacity(1);
                }
                else
                {
                    SetThunderOpacity(0);
                }

                elapsedTime += Time.TimeController.GameplayDeltaTime;
                yield return null;
            }

            // Resets the light to zero so it stays off between strikes.
            thunderLight.intensity = 0;
            SetThunderOpacity(0);
        }

        private void SetThunderProgress(float value)
        {
            _thunderProgress = value;
            // Accessing Renderer.material gives this renderer its own material instance, so other
            // renderers that share the asset are not changed.
            thunderRenderer.material.SetFloat(ThunderProgressPropertyID, value);
        }

        private void SetThunderOpacity(float value)
        {
            _thunderOpacity = value;
            thunderRenderer.material.SetFloat(OpacityPropertyID, value);
        }
    }
}
