// Stand-in for Unity's WaitForSecondsRealtime: makes a coroutine wait a span of unscaled time.
namespace UnityEngine
{
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float _waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (_waitUntil < 0f)
                {
                    // Uses the frame clock Time.unscaledTime; Unity reads real time since startup.
                    _waitUntil = Time.unscaledTime + waitTime;
                }
                if (Time.unscaledTime < _waitUntil)
                {
                    return true;
                }
                _waitUntil = -1f;
                return false;
            }
        }
    }
}
