// Stand-in for Behavior Designer's Task: the base of every tree task, with the virtual steps a tree runs.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Task
    {
        public virtual void OnAwake()
        {
        }

        public virtual void OnStart()
        {
        }

        public virtual TaskStatus OnUpdate()
        {
            return TaskStatus.Success;
        }

        public virtual void OnEnd()
        {
        }

        public virtual float GetPriority()
        {
            return 0f;
        }

        public virtual float GetUtility()
        {
            return 0f;
        }
    }
}
