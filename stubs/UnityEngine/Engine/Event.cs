// Stand-in for Unity's IMGUI Event: the event being handled by OnGUI; none outside it, and no OnGUI pass is run.
namespace UnityEngine
{
    public class Event
    {
        public static Event current { get; set; }

        public EventType type { get; set; }
    }

    public enum EventType
    {
        Repaint = 7,
        Layout = 8,
    }
}
