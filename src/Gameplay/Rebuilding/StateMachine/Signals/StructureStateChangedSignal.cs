/*
 * Signal payload that names the structure whose state has changed.
 */
using Gameplay.Rebuilding;
using Gameplay.Rebuilding.Towers;

namespace Gameplay.Rebuilding.StateMachine.Signals
{
    public class StructureStateChangedSignal
    {
        public Structure Structure { get; set; }
    }
}
