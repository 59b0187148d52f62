// Stand-in for Unity's Input: no input device here, so keys are never down and the pointer rests at the screen's centre unless put elsewhere.
namespace UnityEngine
{
    public static class Input
    {
        private static Vector3? _mousePosition;

        public static Vector3 mousePosition
        {
            get => _mousePosition ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            set => _mousePosition = value;
        }

        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
    }
}
