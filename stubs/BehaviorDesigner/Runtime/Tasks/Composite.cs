// Stand-in for Behavior Designer's Composite: runs its children in order, from the one it has reached.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Composite : ParentTask
    {
        public AbortType abortType;

        /// <summary>The child running, or the next to run.</summary>
        protected int Index;

        public override void OnStart()
        {
            Index = 0;
        }

        /// <summary>
        /// Checks the conditional children before the given one again, in order, as far as the composite would go
        /// on (a sequence past successes, a selector past failures): whether one now answers otherwise than before.
        /// </summary>
        internal bool ConditionsChanged(int before)
        {
            TaskStatus goOn = this is Selector ? TaskStatus.Failure : TaskStatus.Success;
            for (int i = 0; i < before && Children[i] is Conditional condition; i++)
            {
                TaskStatus last = condition.Status;
                TaskStatus now = condition.Tick();
                if (now != last)
                {
                    return true;
                }
                if (now != goOn)
                {
                    break;
                }
            }
            return false;
        }

        internal bool Aborts(AbortType type)
        {
            return abortType == type || abortType == AbortType.Both;
        }
    }
}
