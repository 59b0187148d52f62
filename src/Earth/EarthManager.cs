using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Earth
{
    /// <summary>
    /// The menu's globe: the place it shows, whether it idles (turns slowly with no place), the zoom
    /// the player set and the point clicked on it, reported as latitude and longitude.
    /// </summary>
    public class EarthManager : MonoBehaviour, IPointerClickHandler
    {
        public const float DefaultZoom = 1f;
        public const float MinZoom = 0.5f;
        public const float MaxZoom = 4f;

        private float _zoom = DefaultZoom;

        public static event Action<float, float> OnClickLatLon;

        public static EarthManager Instance { get; private set; }

        public bool IsIdle { get; private set; } = true;

        public float Latitude { get; private set; }

        public float Longitude { get; private set; }

        public string PlaceName { get; private set; }

        public Vector2? ClickedLatLon { get; private set; }

        /// <summary>
        /// While on, the player's zoom requests are ignored.
        /// </summary>
        public bool BlockZoom { get; set; }

        public float Zoom => _zoom;

        private void Awake()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Turns the globe to the place and names it; nothing happens without a globe.
        /// </summary>
        public static void ShowPlace(float latitude, float longitude, string placeName)
        {
            if (Instance != null)
            {
                Instance.Show(latitude, longitude, placeName);
            }
        }

        public static void SetIdle()
        {
            if (Instance != null)
            {
                Instance.IsIdle = true;
                Instance.PlaceName = null;
            }
        }

        public void Show(float latitude, float longitude, string placeName)
        {
            Latitude = Mathf.Clamp(latitude, -90f, 90f);
            Longitude = Mathf.Repeat(longitude + 180f, 360f) - 180f;
            PlaceName = placeName;
            IsIdle = false;
        }

        /// <summary>
        /// The player clicked the globe at this point.
        /// </summary>
        public void Click(float latitude, float longitude)
        {
            ClickedLatLon = new Vector2(latitude, longitude);
            OnClickLatLon?.Invoke(latitude, longitude);
        }

        /// <summary>
        /// The pointer clicked the globe: the point it hit on the surface, north up the globe's y axis and the prime
        /// meridian facing its z axis.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            Vector3 point = transform.InverseTransformPoint(eventData.pointerPressRaycast.worldPosition);
            float latitude = Mathf.Atan2(point.y, new Vector2(point.x, point.z).magnitude) * Mathf.Rad2Deg;
            Click(latitude, Mathf.Atan2(point.x, point.z) * Mathf.Rad2Deg);
        }

        public void ResetClicker()
        {
            ClickedLatLon = null;
        }

        public void SetCustomZoom(float zoom)
        {
            if (!BlockZoom)
            {
                _zoom = Mathf.Clamp(zoom, MinZoom, MaxZoom);
            }
        }

        public void RestartCustomZoom()
        {
            _zoom = DefaultZoom;
        }
    }
}
