/*
 * Plays and stops a fog particle system that must be assigned in the inspector.
 */
using UnityEngine;

namespace Controllers.Weather
{
    public class WeatherFog : MonoBehaviour
    {
        [SerializeField] private ParticleSystem particleSystemFog;

        public void StarFog()
        {
            particleSystemFog.Play();
        }

        public void StopFog()
        {
            particleSystemFog.Stop();
        }
    }
}
