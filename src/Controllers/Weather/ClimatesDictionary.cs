/*
 * Editor-created asset holding a list of climate entries. Each entry pairs a name and a min/max
 * band of tile Y coordinates with a season for every month of the year.
 */
using UnityEngine;

namespace Controllers.Weather
{
    [CreateAssetMenu(fileName = "ClimatesDictionary", menuName = "ScriptableObject/Climates")]
    public class ClimatesDictionary : ScriptableObject
    {
        [System.Serializable]
        public struct ClimateGeoCoordinates
        {
            public string climateName;
            public int GoogleCoordinatesMinY;
            public int GoogleCoordinatesMaxY;
            public Season January;
            public Season February;
            public Season March;
            public Season April;
            public Season May;
            public Season June;
            public Season July;
            public Season August;
            public Season September;
            public Season October;
            public Season November;
            public Season December;
        }

        public enum Season
        {
            /// <summary>
            /// Declared order gives Summer 0 through Spring 3, and these integers are what
            /// serialized fields store.
            /// </summary>
            Summer, Autumn, Winter, Spring
        }

        public ClimateGeoCoordinates[] climateGeoCoordinates;
    }
}
