using System.Threading;

namespace MapOperator.Runtime.Utils.Async
{
    /// <summary>
    /// A cancellation source that remembers whether it has been disposed.
    /// </summary>
    public class UnityCancellationTokenSource : CancellationTokenSource
    {
        public bool IsDisposed { get; private set; }

        protected override void Dispose(bool disposing)
        {
            IsDisposed = true;
            base.Dispose(disposing);
        }
    }
}
