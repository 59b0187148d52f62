using System;
using System.Threading;
using System.Threading.Tasks;

namespace MapOperator.Runtime.Generators.Interfaces
{
    /// <summary>
    /// One step of map generation. Progress runs from 0 to 1 and is reported through
    /// OnProgressUpdated.
    /// </summary>
    public abstract class Generator
    {
        private float _progress;

        public event Action<Generator> OnProgressUpdated;

        public float Progress
        {
            get => _progress;
            protected set
            {
                _progress = value;
                OnProgressUpdated?.Invoke(this);
            }
        }

        public bool IsDone { get; private set; }

        /// <summary>
        /// The stage the generator is in, for progress texts.
        /// </summary>
        public string ProgressDescription { get; protected set; } = string.Empty;

        /// <summary>
        /// Main-thread generators are awaited where they were started; the others run on the
        /// thread pool.
        /// </summary>
        protected virtual bool RunOnMainThread => false;

        /// <summary>
        /// Generators that must be done before the navigation graph is built.
        /// </summary>
        public virtual bool BeforeNavigation => false;

        public virtual string Name => GetType().Name;

        protected abstract Task GenerateAsync(CancellationToken token);

        public async Task RunAsync(CancellationToken token)
        {
            token.ThrowIfCancellationRequested();
            if (RunOnMainThread)
            {
                await GenerateAsync(token);
            }
            else
            {
                await Task.Run(() => GenerateAsync(token), token);
            }

            IsDone = true;
            Progress = 1f;
        }

        public override string ToString() => Name;
    }
}
