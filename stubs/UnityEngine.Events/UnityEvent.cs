// Stand-in for Unity's UnityEvent and UnityEvent<T0>: listeners added at runtime are called on Invoke.
namespace UnityEngine.Events
{
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        /// <summary>
        /// Runs runtime listeners only; Unity also runs Inspector-set ones.
        /// </summary>
        public void Invoke()
        {
            foreach (var call in GetCalls())
            {
                ((UnityAction)call)();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (var call in GetCalls())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
