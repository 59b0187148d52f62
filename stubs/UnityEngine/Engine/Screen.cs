// Stand-in for Unity's Screen: no display here, so it holds a 1920x1080 size that SetResolution changes.
namespace UnityEngine
{
    public static class Screen
    {
        private static Resolution _current = new Resolution { width = 1920, height = 1080, refreshRate = 60 };

        public static int width => _current.width;
        public static int height => _current.height;
        public static Resolution currentResolution => _current;
        /// <summary>
        /// Only the current size is listed in this stub, unlike Unity, which lists every
        /// full-screen size the monitor supports.
        /// </summary>
        public static Resolution[] resolutions => new[] { _current };
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetResolution(width, height, fullscreen ? FullScreenMode.FullScreenWindow : FullScreenMode.Windowed, _current.refreshRate);
        }

        public static void SetResolution(int width, int height, FullScreenMode fullscreenMode, int preferredRefreshRate)
        {
            // The new size applies at once in this stub, while Unity makes the switch only when
            // the current frame has finished.
            _current = new Resolution { width = width, height = height, refreshRate = preferredRefreshRate > 0 ? preferredRefreshRate : _current.refreshRate };
            fullScreenMode = fullscreenMode;
            fullScreen = fullscreenMode != FullScreenMode.Windowed;
        }
    }
}
