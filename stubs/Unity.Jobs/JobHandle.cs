// Stand-in for Unity's JobHandle: jobs run when scheduled, so every handle is already complete.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public bool IsCompleted => true;

        public void Complete()
        {
        }
    }
}
