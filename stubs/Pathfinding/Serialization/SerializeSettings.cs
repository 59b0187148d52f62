// Stand-in for A* Pathfinding's SerializeSettings: what graph serialization includes.
namespace Pathfinding.Serialization
{
    public class SerializeSettings
    {
        public bool nodes = true;
        public bool editorSettings;
    }
}
