/*
 * A Generator that does no work of its own and only exposes load progress pushed in through
 * UpdateLoadProgress.
 */
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;

public class MapLoadProgress : Generator
{
    protected override Task GenerateAsync(CancellationToken token)
    {
        return Task.CompletedTask;
    }

    public void UpdateLoadProgress(float progress)
    {
        Progress = progress;
    }
}
