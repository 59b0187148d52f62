// Stand-in for the Opencoding debug console window: only records whether the console is shown.
namespace Opencoding.Console
{
    public static class DebugConsole
    {
        public static bool IsVisible { get; internal set; }
    }
}
