// Stand-in for Unity's UnityWebRequestAsyncOperation: a coroutine yielding it waits until the request finished.
namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        protected internal override bool KeepWaiting
        {
            get
            {
                if (webRequest.isDone)
                {
                    Complete();
                }

                return !isDone;
            }
        }
    }
}
