/*
 * An asset listing weather images, each tagged with the conditions it fits (cloud cover, night,
 * rain, snow, storm and full moon) and holding an icon sprite and a picture sprite.
 */
using System;
using UnityEngine;

namespace Controllers.Weather
{
    /// <summary>
    /// The weather icons and pictures, each tagged with the conditions it shows.
    /// </summary>
    [CreateAssetMenu(fileName = "WeatherImagesContainer", menuName = "Configs/Weather/WeatherImagesContainer")]
    public class WeatherImagesContainer : ScriptableObject
    {
        public enum CloudsType
        {
            noClouds,
            partiallyClouded,
            fullyClouded
        }

        [Serializable]
        public class WeatherIcon
        {
            public CloudsType clouds;
            public bool night;
            public bool rain;
            public bool snow;
            public bool storm;
            public bool isFullMoon;
            public Sprite weatherIcon;
            public Sprite weatherPicture;
        }

        /// <summary>
        /// Starts as an empty array rather than null, so code can loop over it before any entries
        /// are set.
        /// </summary>
        public WeatherIcon[] weatherIcons = Array.Empty<WeatherIcon>();
    }
}
