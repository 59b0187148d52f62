/*
 * Extension helpers that fade and set exposed AudioMixer parameters, either in decibels or as a
 * linear 0–1 gain converted to decibels, with -80 dB as the silence floor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Audio;

namespace Audio
{
    public static class AudioMixerExtension
    {
        public const float MinMixerValue = -80;
        
        /// <summary>
        /// Lerps linearly in decibels from the parameter's current value to the target, one step
        /// per frame, then writes the exact target; a duration of 0 or less skips the loop.
        /// </summary>
        public static IEnumerator StartFade(this AudioMixer audioMixer, string exposedParam, float duration,
                                            float targetVolume)
        {
            float currentTime = 0;
            audioMixer.GetFloat(exposedParam, out var currentVol);

            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                var newVol = Mathf.Lerp(currentVol, targetVolume, currentTime / duration);
                audioMixer.SetFloat(exposedParam, newVol);
                yield return null;
            }

            audioMixer.SetFloat(exposedParam, targetVolume);
        }

        public static IEnumerator StartFade01(this AudioMixer audioMixer, string exposedParam, float duration,
                                              float targetVolume01)
        {
            float currentTime = 0;
            audioMixer.GetFloat(exposedParam, out var currentVol);
            
            // Converts the current decibel value to linear gain: -20 dB becomes 0.1.
            currentVol = Mathf.Pow(10, currentVol / 20);
            var targetValue = Mathf.Clamp(targetVolume01, 0.0001f, 1f); // by fmod example we should clamp
            
            while (currentTime < duration)
            {
                currentTime += Time.deltaTime;
                // Interpolation here runs on linear gain, so the decibel curve differs from
                // StartFade.
                var newVol = Mathf.Lerp(currentVol, targetValue, currentTime / duration);
                audioMixer.SetClampedVolume(exposedParam, newVol);
                yield return null;
            }
            
            audioMixer.SetClampedVolume(exposedParam, targetValue);
        }
        
        public static void SetVolumeValue01(this AudioMixer audioMixer, string name, float value01)
        {
            // The lower clamp gives 20 × log10(0.0001) = -80 dB and the upper gives 0 dB, so any
            // input lands in [-80, 0].
            var clampedValue = Mathf.Clamp(value01, 0.0001f, 1f); // by fmod example we should clamp
            audioMixer.SetClampedVolume(name, clampedValue);
        }

        private static void SetClampedVolume(this AudioMixer audioMixer, string name, float clampedValue)
        {
            audioMixer.SetFloat(name, Mathf.Log10(clampedValue) * 20);
        }
    }
}
