// Stand-in for Unity's AsyncOperationHandle<T>: an Addressables operation, finished when it is made; callbacks added later run at once.
using System;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<TObject>
    {
        private readonly Outcome _outcome;

        internal AsyncOperationHandle(TObject result, AsyncOperationStatus status)
        {
            _outcome = new Outcome { Result = result, Status = status };
        }

        public TObject Result => _outcome != null ? _outcome.Result : default;
        public AsyncOperationStatus Status => _outcome != null ? _outcome.Status : AsyncOperationStatus.None;
        public bool IsDone => _outcome != null;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add
            {
                if (_outcome != null)
                {
                    value?.Invoke(this);
                }
            }
            remove
            {
            }
        }

        /// <summary>
        /// Stays true after Addressables.Release; Unity's handle turns invalid then.
        /// </summary>
        public bool IsValid() => _outcome != null;

        public TObject WaitForCompletion() => Result;

        private sealed class Outcome
        {
            public TObject Result;
            public AsyncOperationStatus Status;
        }
    }
}
