// Stand-in for Rewired's ControllerMap: a set of bindings for one controller.
namespace Rewired
{
    public class ControllerMap
    {
        public ControllerType controllerType { get; set; }
    }
}
