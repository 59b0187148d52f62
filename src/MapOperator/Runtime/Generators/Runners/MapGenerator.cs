using System;
using System.Threading;
using System.Threading.Tasks;
using MapOperator.Runtime.Generators.Interfaces;
using MapOperator.Runtime.MapObjects;

namespace MapOperator.Runtime.Generators.Runners
{
    /// <summary>
    /// Runs the bound generators one after another in dependency order and reports the overall
    /// progress (0..1) with the generator that is running. The modifiers see the objects each
    /// generator made as soon as it is done, so later generators find them modified.
    /// </summary>
    public class MapGenerator : IDisposable
    {
        private readonly MapObjectsHolder _holder;

        public event Action<Generator, float> OnProgressUpdated;

        public GeneratorChainsFactory GeneratorChainsFactory { get; }
        public float Progress { get; private set; }

        public MapGenerator(GeneratorChainsFactory chainsFactory, MapObjectsHolder holder = null)
        {
            GeneratorChainsFactory = chainsFactory;
            _holder = holder;
        }

        public Task GenerateAsync(CancellationTokenSource cancellationTokenSource) => GenerateAsync(cancellationTokenSource.Token);

        public async Task GenerateAsync(CancellationToken token)
        {
            var order = GeneratorChainsFactory.GetRunOrder();
            for (int i = 0; i < order.Count; i++)
            {
                token.ThrowIfCancellationRequested();
                var generator = order[i].Generator;
                int index = i;
                Action<Generator> onProgress = g => Report(g, (index + Math.Clamp(g.Progress, 0f, 1f)) / order.Count);
                generator.OnProgressUpdated += onProgress;
                try
                {
                    Report(generator, (float)index / order.Count);
                    await generator.RunAsync(token);
                }
                finally
                {
                    generator.OnProgressUpdated -= onProgress;
                }

                _holder?.ApplyModifiers();
            }

            Report(null, 1f);
        }

        /// <summary>
        /// The result of the first generator that has a result of type T; default when none has.
        /// </summary>
        public T GetResult<T>()
        {
            foreach (var part in GeneratorChainsFactory.GetAllChainParts())
            {
                if (part.Generator is IHasResult<T> hasResult)
                {
                    return hasResult.GetResult();
                }
            }

            return default;
        }

        public void Dispose()
        {
            foreach (var part in GeneratorChainsFactory.GetAllChainParts())
            {
                (part.Generator as IDisposable)?.Dispose();
            }
        }

        private void Report(Generator generator, float progress)
        {
            Progress = progress;
            OnProgressUpdated?.Invoke(generator, progress);
        }
    }
}
