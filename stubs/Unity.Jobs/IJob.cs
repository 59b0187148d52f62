// Stand-in for Unity's IJob: a job run once.
namespace Unity.Jobs
{
    public interface IJob
    {
        void Execute();
    }
}
