/*
 * Behaviour-tree node for a worker that pairs the condition "worker is inside its work" with an
 * ExitEnterableObject fallback.
 */
using BehaviourTreeCore.Nodes;
using Gameplay.Units.Characters;
using Gameplay.Units.IndividualAI.Controls;

namespace Gameplay.Units.Player.Workers.AI
{
    public class ExitNonWorkEnterableObject : FallbackNode
    {
        public ExitNonWorkEnterableObject(Character worker)
        {
            AddCondition(() => {return worker.WorkModule.IsInsideWork; });
            AddFallback(new ExitEnterableObject(worker));
        }
    }
}
