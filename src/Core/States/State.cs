/*
 * Abstract state with a type tag and hooks for start, each update, and end.
 */
namespace Core.States
{
    public abstract class State
    {
        public abstract StateType Type { get; }
        public abstract void OnStart();

        public abstract void Execute();
        
        public abstract void OnEnd();
    }
}
