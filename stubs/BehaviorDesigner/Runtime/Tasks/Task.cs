// Stand-in for Behavior Designer's Task: the base of every tree task, with the virtual steps a tree runs.
namespace BehaviorDesigner.Runtime.Tasks
{
    public abstract class Task
    {
        /// <summary>What the task answered last, Running while it runs; Inactive before it ran or once aborted.</summary>
        internal TaskStatus Status { get; private set; }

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

        /// <summary>One step of the task: it starts if it is not running, updates, and ends once it has finished.</summary>
        internal TaskStatus Tick()
        {
            if (Status != TaskStatus.Running)
            {
                OnStart();
            }
            Status = OnUpdate();
            if (Status != TaskStatus.Running)
            {
                OnEnd();
            }
            return Status;
        }

        /// <summary>Ends the task where it is, if it runs.</summary>
        internal virtual void Abort()
        {
            if (Status == TaskStatus.Running)
            {
                Status = TaskStatus.Inactive;
                OnEnd();
            }
        }
    }
}
