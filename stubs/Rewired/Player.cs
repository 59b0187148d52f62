// Stand-in for Rewired's Player: one player's actions and controller maps; no input arrives, so buttons are up and axes are zero.
namespace Rewired
{
    public class Player
    {
        internal Player(int id)
        {
            this.id = id;
        }

        public int id { get; }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        public float GetAxis(string actionName)
        {
            return 0f;
        }

        public bool GetButton(string actionName)
        {
            return false;
        }

        public bool GetButtonDown(string actionName)
        {
            return false;
        }

        public bool GetButtonUp(string actionName)
        {
            return false;
        }

        public sealed class ControllerHelper
        {
            public MapHelper maps { get; } = new MapHelper();
        }
    }
}
