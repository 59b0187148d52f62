// Stand-in for Rewired's ActionElementMap: a binding of an action to a controller element.
using UnityEngine;

namespace Rewired
{
    public class ActionElementMap
    {
        public string elementIdentifierName { get; set; }

        public ControllerMap controllerMap { get; set; }

        public KeyCode keyCode { get; set; }

        public ModifierKeyFlags modifierKeyFlags { get; set; }
    }
}
