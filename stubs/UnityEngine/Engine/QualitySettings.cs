// Stand-in for Unity's QualitySettings: six quality levels and the graphics settings, held as values.
namespace UnityEngine
{
    public static class QualitySettings
    {
        private static int _level = 5;

        public static string[] names => new[] { "Very Low", "Low", "Medium", "High", "Very High", "Ultra" };
        public static int vSyncCount { get; set; } = 1;
        public static int antiAliasing { get; set; }
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
        public static ShadowResolution shadowResolution { get; set; } = ShadowResolution.High;

        public static int GetQualityLevel() => _level;

        /// <summary>Like Unity, a new level resets the shadow settings to that level's own.</summary>
        public static void SetQualityLevel(int index)
        {
            _level = Mathf.Clamp(index, 0, names.Length - 1);
            shadows = _level == 0 ? ShadowQuality.Disable : ShadowQuality.All;
            shadowResolution = _level < 2 ? ShadowResolution.Low : _level < 4 ? ShadowResolution.Medium : ShadowResolution.High;
        }
    }
}
