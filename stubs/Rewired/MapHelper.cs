// Stand-in for Rewired's Player.ControllerHelper.MapHelper: the player's controller maps and the rule sets that switch them; no controller maps are loaded, so no action has a binding.
using System.Collections.Generic;

namespace Rewired
{
    public sealed class MapHelper
    {
        // The rule sets defined in the game's input configuration.
        public MapEnabler mapEnabler { get; } = new MapEnabler("Default", "German", "French");

        public LayoutManager layoutManager { get; } = new LayoutManager("Default", "QWERTZ", "AZERTY");

        public ActionElementMap GetFirstAxisMapWithAction(string actionName)
        {
            return null;
        }

        public int GetButtonMapsWithAction(string actionName, bool skipDisabledMaps, List<ActionElementMap> results)
        {
            return 0;
        }
    }
}
