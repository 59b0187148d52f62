// Stand-in for Unity Gaming Services' UnityServices: nothing to reach, so initializing finishes at once.
using System.Threading.Tasks;

namespace Unity.Services.Core
{
    public static class UnityServices
    {
        public static Task InitializeAsync() => Task.CompletedTask;
    }
}
